/*
 * Declares the archive command kinds, including separator entries, and the two custom compression
 * formats, SevenZip and Zip.
 */
using System.Windows.Forms;
using Cake3;
using NorvaVia.Translation;

namespace NorvaVia.IO.COFE
{
    public enum ArchiveCommandType
    {
        Separator,
        CompressSeparator,
        DecompressSeparator,
        Compress,
        CustomCompress,
        Checkout,
        Decompress,
        DecompressSpecialDir,
        DecompressArchiveDir,
        Test
    }
    public enum CustomCompressType
    {
        SevenZip, Zip
    }
}
