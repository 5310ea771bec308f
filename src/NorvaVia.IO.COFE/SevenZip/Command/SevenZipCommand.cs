/*
 * Compress formats with display descriptions, and SevenZip command kinds. After the three fixed
 * separator values the members count up, so Compress is 3, Test is 9 and Password is 10.
 */
using NorvaVia.IO.COFE;
using System.ComponentModel;

namespace NorvaVia.IO.COFE.SevenZip.Command {
    public enum CustomCompressType {
        [Description("7z")]
        SevenZip = 0,
        [Description("Zip")]
        Zip,
    }

    public enum SevenZipCommandType { Separator = 0, 
        CompressSeparator = 1, 
        DecompressSeparator = 2,
        Compress, CustomCompress,
        Checkout ,
        Decompress , DecompressSpecialDir, DecompressSevenZipDir, 
        Test , Password }

}
