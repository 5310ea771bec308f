/*
 * A placeholder work item of the assessment type. It uses the desktop directory as its source and
 * the title "Dummy", and its work only writes "Dummy" to the console.
 */
using NorvaVia.IO.COFE;
using System;
using System.IO.Tools;
using System.Windows.Forms;

namespace NorvaVia.IO.COFE {
    public class DummyWorkExA : ExAWorkBase {
        public DummyWorkExA(int id)
            : base(id) {
            WorkType = WorkType.Assessment;
            CurrentSource = DirectoryInfoExA.DesktopDirectory;
            Title = "Dummy";
        }

        protected override void DoWork() {
            Console.WriteLine("Dummy");
        }

    }

}
