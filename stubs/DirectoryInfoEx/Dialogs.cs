// Replacement for the dialog interfaces of the shell library DirectoryInfoEx (System.IO.Tools):
// the members the code calls.
using System.Windows.Forms;

namespace System.IO.Tools
{
    /// <summary>A window showing the progress of a work.</summary>
    public interface ICustomProgressDialog
    {
        string Title { get; set; }
        string Header { get; set; }
        string Message { get; set; }
        string SubMessage { get; set; }
        string Source { get; set; }
        string Target { get; set; }
        int TotalItems { get; set; }
        int ItemsCompleted { get; set; }
        void ShowWindow();
    }

    /// <summary>A prompt for one line of text (a password when masked).</summary>
    public interface ICustomInputDialog
    {
        bool IsInputMasked { get; set; }
        bool IsRememberInputEnabled { get; set; }
        string Message { get; set; }
        string Input { get; set; }
        DialogResult ShowDialog();
    }
}
