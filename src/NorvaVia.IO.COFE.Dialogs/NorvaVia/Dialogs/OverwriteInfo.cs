namespace NorvaVia.Dialogs
{
    /// <summary>
    /// One side of an overwrite prompt: the entry's names, path and, for files, size and CRC.
    /// </summary>
    public class OverwriteInfo
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Path { get; set; }
        public string CRC { get; set; }
        public long Length { get; set; }
    }
}
