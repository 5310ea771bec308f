/*
 * Supplies the COFE dialogs through ICustomDialogFactory once Register has added an instance to
 * DialogFactoryLibrary. Each new dialog takes its UIScale from GetUIScaleFunc, and NewInputDialog
 * returns null, so no input dialog is supplied.
 */
using NorvaVia.Dialogs;
using System;
using System.Windows.Forms;

namespace NorvaVia.IO.COFE.Dialogs
{
    public class COFEUCDialogFactory : ICustomDialogFactory
    {
        public static Func<double> GetUIScaleFunc { get; set; }
        static COFEUCDialogFactory()
        {
            // The scale defaults to 1. The function is read once for each new dialog, so replacing
            // it later leaves existing dialogs unchanged.
            GetUIScaleFunc = (() => { return 1; });
        }
        public static void Register()
        {
            DialogFactoryLibrary.Register(new COFEUCDialogFactory());
        }

        public System.IO.Tools.ICustomProgressDialog NewProgressDialog()
        {
            return new ProgressDialog() { UIScale = GetUIScaleFunc() };
        }

        public ICustomFolderBrowserDialog NewFolderBrowserDialog()
        {
            return new COFEFolderBrowserDialog() { UIScale = GetUIScaleFunc() };
            
        }

        public System.IO.Tools.ICustomInputDialog NewInputDialog()
        {
            return null;
        }
    }
}
