/*
 * Hands out dialogs from one registered ICustomDialogFactory. When no factory is registered, or
 * the factory returns null, built-in WinForms dialogs are used for folder browsing and text input.
 * The progress dialog has no such fallback and can be null. BrowseFolder goes through
 * NewFolderBrowserDialog, so a registered factory's folder dialog is used there too.
 * PromptSaveFile always shows the WinForms SaveFileDialog directly.
 */
using System;
using System.IO.Tools;
using System.Windows.Forms;

namespace NorvaVia.IO.COFE
{
    /// <summary>
    /// Hands out the dialogs of the registered factory; where it gives none (or none is
    /// registered), its own plain WinForms dialog.
    /// </summary>
    public static class DialogFactoryLibrary
    {
        /// <summary>
        /// Only one factory is held. A later Register replaces the earlier one, and registering
        /// null brings back the built-in fallbacks.
        /// </summary>
        static ICustomDialogFactory _factory;

        public static void Register(ICustomDialogFactory factory)
        {
            _factory = factory;
        }

        public static ICustomProgressDialog NewProgressDialog()
        {
            // There is no fallback here: callers get null when no factory is registered or when
            // the factory returns none.
            return _factory == null ? null : _factory.NewProgressDialog();
        }

        public static ICustomFolderBrowserDialog NewFolderBrowserDialog()
        {
            // The ?? also catches a registered factory that returns null, so the caller always
            // gets a dialog.
            return (_factory == null ? null : _factory.NewFolderBrowserDialog()) ?? new FolderBrowserDialogAdapter();
        }

        public static ICustomInputDialog NewInputDialog()
        {
            return (_factory == null ? null : _factory.NewInputDialog()) ?? new InputDialog();
        }

        /// <summary>The chosen file name, or null when cancelled.</summary>
        public static string PromptSaveFile(string defaultExt, string filter, int filterIndex, string title, string defaultName)
        {
            // The return runs inside the using, so FileName is read before the dialog is disposed.
            using (SaveFileDialog dialog = new SaveFileDialog() { DefaultExt = defaultExt, Filter = filter, FilterIndex = filterIndex, Title = title, FileName = defaultName })
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
        }

        /// <summary>The chosen folder, or null when cancelled.</summary>
        public static string BrowseFolder(string message, string path)
        {
            ICustomFolderBrowserDialog dialog = NewFolderBrowserDialog();
            dialog.Message = message;
            dialog.SelectedPath = path;
            // The result is checked first, so a cancelled browse gives null even though
            // SelectedPath may still hold a value.
            return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : null;
        }

        class FolderBrowserDialogAdapter : ICustomFolderBrowserDialog
        {
            public string Message { get; set; }
            public string SelectedPath { get; set; }
            public Environment.SpecialFolder RootFolder { get; set; }

            public DialogResult ShowDialog()
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog() { Description = Message, SelectedPath = SelectedPath })
                {
                    DialogResult result = dialog.ShowDialog();
                    // SelectedPath is copied back whatever the result; the caller decides from the
                    // returned DialogResult whether to use it.
                    SelectedPath = dialog.SelectedPath;
                    return result;
                }
            }
        }

        class InputDialog : ICustomInputDialog
        {
            public bool IsInputMasked { get; set; }
            public bool IsRememberInputEnabled { get; set; }
            public string Message { get; set; }
            public string Input { get; set; }

            public DialogResult ShowDialog()
            {
                // A new form is built on every call, and Message serves both as the window title
                // and as the label text.
                using (Form form = new Form() { Text = Message, Width = 360, Height = 130, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen })
                {
                    Label label = new Label() { Text = Message, Left = 10, Top = 8, Width = 330 };
                    TextBox box = new TextBox() { Text = Input, Left = 10, Top = 30, Width = 330, UseSystemPasswordChar = IsInputMasked };
                    Button ok = new Button() { Text = "OK", Left = 184, Top = 58, DialogResult = DialogResult.OK };
                    Button cancel = new Button() { Text = "Cancel", Left = 265, Top = 58, DialogResult = DialogResult.Cancel };
                    form.Controls.AddRange(new Control[] { label, box, ok, cancel });
                    // Enter presses OK and Escape presses Cancel; each button's DialogResult
                    // closes the modal form with that result.
                    form.AcceptButton = ok;
                    form.CancelButton = cancel;
                    DialogResult result = form.ShowDialog();
                    // Input is overwritten only on OK, so a cancelled dialog keeps the value that
                    // was passed in.
                    if (result == DialogResult.OK) Input = box.Text;
                    return result;
                }
            }
        }
    }
}
