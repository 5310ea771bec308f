// Replaces SevenZipSharp (a public library) with the part the code calls, over the `7z` program:
// the exceptions it throws.
using System;

namespace SevenZip
{
    public class SevenZipException : Exception
    {
        public SevenZipException(string message) : base(message) { }
    }

    /// <summary>7z could not open the file as an archive (missing, not an archive, broken headers).</summary>
    public class SevenZipArchiveException : SevenZipException
    {
        public SevenZipArchiveException(string message) : base(message) { }
    }

    /// <summary>Reading the archive failed (wrong password, damaged data).</summary>
    public class ExtractionFailedException : SevenZipException
    {
        public ExtractionFailedException(string message) : base(message) { }
    }

    public class CompressionFailedException : SevenZipException
    {
        public CompressionFailedException(string message) : base(message) { }
    }
}
