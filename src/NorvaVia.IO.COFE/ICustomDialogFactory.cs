/*
 * Factory contract for progress, folder-browser and input dialogs. The folder browser exposes a
 * message, a selected path and a root special folder, and returns a WinForms DialogResult.
 */
using System;
using System.Windows.Forms;
using System.IO.Tools;

namespace NorvaVia.IO.COFE
{
    public interface ICustomDialogFactory
    {
        ICustomProgressDialog NewProgressDialog();
        ICustomFolderBrowserDialog NewFolderBrowserDialog();
        ICustomInputDialog NewInputDialog();
    }
    public interface ICustomFolderBrowserDialog
    {
        DialogResult ShowDialog();
        string Message { get; set; }
        string SelectedPath { get; set; }
        System.Environment.SpecialFolder RootFolder {get; set;}
    }
}
