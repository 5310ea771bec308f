// Replacement for System.IO.Tools.ICustomProgressDialog of the shell library DirectoryInfoEx: the
// members the code calls (a progress window that works and Cake3 jobs fill in).
namespace System.IO.Tools
{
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
}
