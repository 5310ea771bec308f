/*
 * Lists the command kinds with a single Separator at 0, so Compress is 1 and Test is 7.
 */
using NorvaVia.IO.COFE;

namespace NorvaVia.IO.COFE.Command {
    public enum CustomCommandTypes { Separator = 0, Compress, CustomCompress, Checkout , Decompress, DecompressSpecialDir, DecompressArchiveDir, Test }

}
