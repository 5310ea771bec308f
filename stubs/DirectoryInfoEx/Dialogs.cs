// Replacement for the dialog interfaces of the shell library DirectoryInfoEx (System.IO.Tools):
// the members the code calls.
using System.Windows.Forms;

namespace System.IO.Tools
{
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
