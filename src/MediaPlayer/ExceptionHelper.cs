/*
 * Formats an exception and, recursively, its inner exceptions as text for reporting.
 */
using System;
using System.Text;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Xml.Serialization;

namespace MediaPlayer
{
    // Helper method to report exception.
    public static class ExceptionHelper
    {

        public static string PrintException(Exception ex)
        {
            if (ex == null) return "";
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(ex.Message);
            builder.AppendLine(ex.StackTrace);
            // Each inner exception is appended after its outer one, message first and then stack
            // trace; a null exception yields an empty string.
            if (ex.InnerException != null) builder.AppendLine(PrintException(ex.InnerException));
            return builder.ToString();
        }
    }
}
