/*
 * Adapts the WPF FolderBrowserDialog of this namespace to ICustomFolderBrowserDialog. Inside the
 * namespace, that type takes precedence over the imported Windows Forms type of the same name.
 * Scale, message and path are forwarded to one inner window created with the wrapper.
 */
using NorvaVia.IO.COFE.Dialogs;
using System;
using System.Windows.Forms;
using System.IO.Tools;

namespace NorvaVia.IO.COFE.Dialogs
{
    public class COFEFolderBrowserDialog : ICustomFolderBrowserDialog
    {
        private FolderBrowserDialog fbd = new FolderBrowserDialog();
        public DialogResult ShowDialog()
        {
            // A true window result maps to OK and false maps to Cancel.
            if (fbd.ShowDialog().Value) return DialogResult.OK;
            else return DialogResult.Cancel;
        }

        public double UIScale
        {
            get { return fbd.UIScale; }
            set { fbd.SetValue(CommonDialog.UIScaleProperty, value); }
        }
        public string Message
        {
            get { return fbd.Title; }
            set { fbd.Title = value; }
        }
        public string SelectedPath
        {
            get { return fbd.SelectedPath; }
            set { fbd.SelectedPath = value; }
        }

        public Environment.SpecialFolder RootFolder { get; set; }
    }
}
