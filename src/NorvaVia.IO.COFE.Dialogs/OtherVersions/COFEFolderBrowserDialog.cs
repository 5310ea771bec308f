/*
 * Adapts a WPF FolderBrowserDialog to the ICustomFolderBrowserDialog interface and supplies a
 * factory that builds these dialogs and progress dialogs. Each dialog gets its UI scale from a
 * replaceable static delegate. Register hands one factory instance to DialogFactoryLibrary, and
 * callers then obtain dialogs through the factory's New methods. Most dialog properties pass
 * straight through to the wrapped dialog.
 */
using System;
using System.Windows;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.Compression;
using NorvaVia.IO.COFE.Layout;
using NorvaVia.IO.COFE.RandomAccess;
using NorvaVia.IO.COFE.UserControls;
using NorvaVia.IO.COFE.UserControls.Model.Utility;
namespace NorvaVia.IO.COFE.Dialogs
{
    public class COFEFolderBrowserDialog : ICustomFolderBrowserDialog
    {
        private FolderBrowserDialog fbd = new FolderBrowserDialog();

        public System.Windows.Forms.DialogResult ShowDialog()
        {
            // Maps the nullable-bool WPF result onto the WinForms enum: true becomes OK and false
            // becomes Cancel.
            if (fbd.ShowDialog().Value)
                return System.Windows.Forms.DialogResult.OK;
            else
                return System.Windows.Forms.DialogResult.Cancel;
        }

        public double UIScale
        {
            get { return fbd.UIScale; }
            // The setter writes through the dependency property registered on CommonDialog, so
            // styles and bindings on UIScale see the new value.
            set { fbd.SetValue(CommonDialog.UIScaleProperty, value); }
        }

        public string Message
        {
            // Message is mapped onto the wrapped dialog's Title.
            get { return fbd.Title; }
            set { fbd.Title = value; }
        }


        public string SelectedPath
        {
            get { return fbd.SelectedPath; }
            set { fbd.SelectedPath = value; }
        }



        /// <summary>
        /// RootFolder is only stored here and is never passed to the wrapped dialog.
        /// </summary>
        private Environment.SpecialFolder rootFolder;

        public Environment.SpecialFolder RootFolder
        {
            get { return rootFolder; }
            set { rootFolder = value; }
        }

    }

    public class COFEUCDialogFactory : ICustomDialogFactory
    {
        /// <summary>
        /// This is read each time a dialog is created, so replacing it affects only dialogs created
        /// afterwards. Its default returns 1.
        /// </summary>
        public static Func<double> GetUIScaleFunc { get; set; }
        static COFEUCDialogFactory()
        {
            GetUIScaleFunc = () =>
            {
                return 1;
            };
        }

        public static void Register()
        {
            DialogFactoryLibrary.Register(new COFEUCDialogFactory());
        }

        #region ICustomDialogFactory Members


        public System.IO.Tools.ICustomProgressDialog NewProgressDialog()
        {

            
            return new NorvaVia.Dialogs.ProgressDialog()
            {
                UIScale = GetUIScaleFunc()
            };
        }

        public ICustomFolderBrowserDialog NewFolderBrowserDialog()
        {
            return new COFEFolderBrowserDialog()
            {
                UIScale = GetUIScaleFunc()
            };
        }

        public ICustomInputDialog NewInputDialog()
        {
            return null;
        }

        #endregion
    }


}
