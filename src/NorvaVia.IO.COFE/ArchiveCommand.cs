/*
 * Enums for the compress formats, each with a display description, and for the archive command
 * kinds, whose first three values are fixed separator kinds.
 */
using System.ComponentModel;

namespace NorvaVia.IO.COFE {
    public enum CustomCompressType {
        [Description("7z")]
        SevenZip = 0,
        [Description("Zip")]
        Zip,
    }

    public enum ArchiveCommandType {
        Separator = 0, 
        CompressSeparator = 1,
        DecompressSeparator=2,
        Compress = 3, 
        /// <summary>
        /// The members after Compress count up from 3, so CustomCompress is 4 and Test is 9.
        /// </summary>
        CustomCompress,
        Checkout,
        Decompress,
        DecompressSpecialDir, DecompressArchiveDir,
        Test
        
    }

}
