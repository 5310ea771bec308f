/*
 * Delegate and argument types for the four events Cakdir3 raises. Every argument object is fixed
 * at construction through private setters. Progress carries counts plus a derived percent, and an
 * error is a code and text pair wrapped in ErrorEventArgs.
 */
using System;

namespace Cake3
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
    public delegate void MessageEventHandler(object sender, MessageEventArgs e);
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
    public delegate void ItemListEventHandler(object sender, ItemListEventArgs e);

    /// <summary>
    /// Percent multiplies in long so that Completed × 100 cannot overflow int, and it truncates: 3
    /// of 7 gives 300 / 7 = 42; a Total of 0 gives 0.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(string filename, int total, int completed)
        {
            Filename = filename;
            Total = total;
            Completed = completed;
        }

        public string Filename { get; private set; }
        public int Total { get; private set; }
        public int Completed { get; private set; }
        /// <summary>Completed of Total as 0 to 100.</summary>
        public int Percent { get { return Total == 0 ? 0 : (int)((long)Completed * 100 / Total); } }
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// ErrorCode is 0 for a failed test, or an exception's HResult from Cakdir3.fail.
    /// </summary>
    public class CakError
    {
        public CakError(int errorCode, string errorDescription)
        {
            ErrorCode = errorCode;
            ErrorDescription = errorDescription;
        }

        public int ErrorCode { get; private set; }
        public string ErrorDescription { get; private set; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(CakError error)
        {
            Error = error;
        }

        public CakError Error { get; private set; }
    }

    public class ItemListEventArgs : EventArgs
    {
        public ItemListEventArgs(ContentType item)
        {
            Item = item;
        }

        public ContentType Item { get; private set; }
    }
}
