/*
 * Lists, tests and extracts .ace archives through a native library wrapper; setArchiveName turns
 * adding off. The instance methods start and stop the library and begin list, test or extract
 * runs. Before each run the instance stores itself in a static field, because the static
 * StateProc, ErrorProc and RequestProc handlers receive only a raw pointer. Each handler reads the
 * pointed-to structure, dispatches on its StructureType, and reports through that stored
 * instance's events and message methods. The handlers return 0 for codes they handle and 2
 * otherwise. The current file, current action and extract password are kept in static fields, so
 * only one run is tracked at a time.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;

namespace Cake3.Ace
{
    public class AceArchiver : CakArchiver
    {
        /// <summary>
        /// Instance that the static handlers report to; List, Test and Extract set it. Being
        /// static, it is shared by all instances, so callbacks go to whichever instance started a
        /// run last. It must be set before any handler runs, because every handler dereferences it.
        /// </summary>
        private static AceArchiver arc = null;
        /// <summary>
        /// Source name from the latest start-of-file state, used as the file name in progress
        /// events and in CRC result messages.
        /// </summary>
        private static String processingFile;
        /// <summary>
        /// Empty, or the message key of the current file's operation. HandleStateStartFile clears
        /// it for each file and sets it only for test or extract, and StateProc reports a CRC
        /// result only while it is non-empty.
        /// </summary>
        private static String processingAction;
        /// <summary>
        /// Password given to Extract. HandleRequestArchivedFile compares the library's current
        /// password with it to decide whether to prompt the user.
        /// </summary>
        private static string extractPassword = null;
        private static ExtractOptions extractOptions;
        /// <summary>
        /// Library file name; SupportedArchiveTypes offers the ace type only when
        /// Utils.verifyDllPath accepts it.
        /// </summary>
        private static string DllName = "acev2.dll";

        /// <summary>
        /// Identifier passed as the ArchiveType name in SupportedArchiveTypes.
        /// </summary>
        override internal string name
        {
            get { return "acedllwrap"; }
        }

        public AceArchiver()
            : base()
        {

        }

        override internal void setArchiveName(String anArchive)
        {
            // The base records the name before the extension check, so a rejected name is already
            // stored when NotSupportedException is thrown.
            base.setArchiveName(anArchive);

            // The extension is lower-cased, so "A.ACE" and "a.ace" are both accepted; any other
            // extension throws, and the capability flags below are then left unchanged.
            switch (Utils.ExtractFileExt(anArchive).ToLower())
            {
                case ".ace":
                    break;
                default:
                    throw new NotSupportedException();
            }

            canList = true;
            canExtract = true;
            canAdd = false;
        }

        // overrides
        public override List<ArchiveType> SupportedArchiveTypes()
        {
            // Returns an empty list when the library cannot be found, so nothing is offered for
            // .ace files.
            List<ArchiveType> types = new List<ArchiveType>();

            if (Utils.verifyDllPath(DllName))
                types.Add(new ArchiveType(this.name, "ace", 0, true, true, false, false));

            return types;
        }

        /// <summary>
        /// Returns false if already open, and also if the library fails to initialise or cannot
        /// read the archive header (the library is then released). archiveOpened is set only when
        /// both calls succeed.
        /// </summary>
        public override bool Open()
        {
            if (archiveOpened)
                return false;

            AceDllWrapped.sACEArchiveDataStruc archiveData = new AceDllWrapped.sACEArchiveDataStruc();
            if (AceDllWrapped.AceWrap.CallAceInitDll())
            {
                if (AceDllWrapped.AceWrap.CallAceReadArchiveData(archiveName, ref archiveData))
                {
                    archiveOpened = true;
                    return true;
                }
                AceDllWrapped.AceWrap.AceDone();
            }

            return false;
        }

        public override bool Close()
        {
            // Closing an archive that is not open does nothing and reports false, so each
            // successful Open is matched by a single AceDone.
            if (!archiveOpened)
                return false;

            AceDllWrapped.AceWrap.AceDone();
            archiveOpened = false;

            return true;
        }

        /// <summary>
        /// Without an OnItemList handler nothing could receive the entries, so listing is skipped
        /// and false is returned. Entries arrive through HandleStateStartFile. The mask argument is
        /// not passed on, so every entry is listed. Returns the library's result.
        /// </summary>
        public override bool List(String mask)
        {
            if (OnItemList == null)
                return false;

            // The list callbacks are static and deliver entries to arc, so it must point at this
            // instance before the library call starts.
            arc = this;
            return AceDllWrapped.AceWrap.CallAceList(archiveName, "*.*");
        }

        public override bool Test()
        {
            // No handler check here: Test produces no entries, only start-of-archive and CRC
            // messages sent through arc.
            arc = this;
            return AceDllWrapped.AceWrap.CallAceTest(archiveName, "*.*");
        }

        public override bool Extract(ExtractOptions options)
        {
            // The library receives 1 when options.allowFolder is false and 0 when it is true, for
            // example allowFolder = true gives 0.
            int doRestorePaths = 1;
            if (options.allowFolder)
                doRestorePaths = 0;

            arc = this;
            // Stored statically so that HandleRequestArchivedFile can supply it when the library
            // asks for a decryption password during this run.
            extractPassword = options.password;
            extractOptions = options;

            // The library is called once per item. The loop stops at the first failed call and
            // returns false, and items already extracted stay on disk. An empty extractItem
            // returns true without calling the library.
            foreach (string item in options.extractItem)
            {
                // Item names go through ModifySlashFromCak here, while names reported by listing
                // go through ModifySlashToCak, so the two helpers convert in opposite directions
                // between the program's form and the library's form.
                if (!AceDllWrapped.AceWrap.CallAceExtract(archiveName, ModifySlashFromCak(item), options.ExtractFolderParsed, doRestorePaths))
                    return false;
            }

            return true;
        }
        /*
         * Handle special cases
         */
        private static string ModifySlashToCak(String input)
        {
            return Utils.AppendFrontSlash(input);
        }
        private static string ModifySlashFromCak(String input)
        {
            return Utils.RemoveFrontSlash(input);
        }

        /*
         * Helper functions
         */
        public static int HandleStateStartFile(AceDllWrapped.sACECallbackArchivedFileStruc ArchivedFile)
        {
            // The three pointers in the callback structure are copied into managed structures.
            // Only fileData is read below.
            AceDllWrapped.sACEGlobalDataStruc globalData = (AceDllWrapped.sACEGlobalDataStruc)Marshal.PtrToStructure(ArchivedFile.GlobalData, typeof(AceDllWrapped.sACEGlobalDataStruc));
            AceDllWrapped.sACEArchiveDataStruc archiveData = (AceDllWrapped.sACEArchiveDataStruc)Marshal.PtrToStructure(ArchivedFile.ArchiveData, typeof(AceDllWrapped.sACEArchiveDataStruc));
            AceDllWrapped.sACEFileDataStruc fileData = (AceDllWrapped.sACEFileDataStruc)Marshal.PtrToStructure(ArchivedFile.FileData, typeof(AceDllWrapped.sACEFileDataStruc));

            // Clearing the action for every file stops a CRC result from one operation being
            // reported under a later file's list or unknown operation.
            processingAction = "";
            processingFile = fileData.SourceFileName;
            switch (ArchivedFile.Operation)
            {
                case AceDllWrapped.ACECallbackOperation.OPER_LIST:
                    // Entries whose CRC32 is 0xFFFFFFFF are not reported. The others become one
                    // ContentType each, with a DOS date converted to DateTime and a name passed
                    // through ModifySlashToCak.
                    if (fileData.CRC32 != 0xFFFFFFFF)
                        arc.OnItemList(arc, new ItemListEventArgs(arc, new ContentType(arc.ArchiveName,
                        (uint)fileData.Size,
                        (uint)fileData.CompressedSize,
                        Utils.DosDateToDateTime(fileData.Time),
                        fileData.CRC32,
                        ModifySlashToCak(fileData.SourceFileName),
                        false)));
                    break;
                // Test and extract emit no event here; they only mark the file so that StateProc
                // reports its CRC outcome later.
                case AceDllWrapped.ACECallbackOperation.OPER_TEST:
                    processingAction = "PROCESSTEST";
                    break;
                case AceDllWrapped.ACECallbackOperation.OPER_EXTRACT:
                    processingAction = "PROCESSEXTR";
                    break;
                // For any other operation, the generic process message is shown with the file
                // name.
                default:
                    arc.DispMessage(Defines.ErrorMessage("PROCESS"), processingFile);
                    break;
            }

            // The result is 0 for every operation.
            return 0;
        }
        /// <summary>
        /// Shows a start message naming the archive. Operations not listed show nothing, and both
        /// repair variants share one message. The result is always 0.
        /// </summary>
        public static int HandleStateStartArchive(AceDllWrapped.sACECallbackArchiveStruc Archive)
        {
            AceDllWrapped.sACEGlobalDataStruc globalData = (AceDllWrapped.sACEGlobalDataStruc)Marshal.PtrToStructure(Archive.GlobalData, typeof(AceDllWrapped.sACEGlobalDataStruc));
            AceDllWrapped.sACEArchiveDataStruc archiveData = (AceDllWrapped.sACEArchiveDataStruc)Marshal.PtrToStructure(Archive.ArchiveData, typeof(AceDllWrapped.sACEArchiveDataStruc));

            String srcArchiveName = archiveData.ArchiveName;

            switch (Archive.Operation)
            {
                case AceDllWrapped.ACECallbackOperation.OPER_LIST:
                    arc.DispMessage(Defines.ErrorMessage("PROCESSLIST"), srcArchiveName);
                    break;
                case AceDllWrapped.ACECallbackOperation.OPER_TEST:
                    arc.DispMessage(Defines.ErrorMessage("PROCESSTEST"), srcArchiveName);
                    break;
                case AceDllWrapped.ACECallbackOperation.OPER_EXTRACT:
                    arc.DispMessage(Defines.ErrorMessage("PROCESSEXTR"), srcArchiveName);
                    break;
                case AceDllWrapped.ACECallbackOperation.OPER_ADD:
                    arc.DispMessage(Defines.ErrorMessage("PROCESSADD"), srcArchiveName);
                    break;
                case AceDllWrapped.ACECallbackOperation.OPER_DELETE:
                    arc.DispMessage(Defines.ErrorMessage("PROCESSDEL"), srcArchiveName);
                    break;
                case AceDllWrapped.ACECallbackOperation.OPER_REPAIR:
                    arc.DispMessage(Defines.ErrorMessage("PROCESSREPAIR"), srcArchiveName);
                    break;
                case AceDllWrapped.ACECallbackOperation.OPER_REPAIRTOTEST:
                    arc.DispMessage(Defines.ErrorMessage("PROCESSREPAIR"), srcArchiveName);
                    break;
            }
            return 0;
        }
        /// <summary>
        /// Entry point for state callbacks. The pointer is first read with the archive layout, only
        /// to get StructureType and Code. For file, progress and CRC states it is then read again
        /// with the matching layout. Every path returns 0.
        /// </summary>
        public static int StateProc(IntPtr State)
        {
            AceDllWrapped.sACECallbackArchiveStruc arcStatus = (AceDllWrapped.sACECallbackArchiveStruc)Marshal.PtrToStructure(State, typeof(AceDllWrapped.sACECallbackArchiveStruc));
            switch ((AceDllWrapped.ACECallbackStructProc)arcStatus.StructureType)
            {
                case AceDllWrapped.ACECallbackStructProc.StructProc_Archive:
                    // Only the start-of-archive state is handled; other archive states are
                    // ignored.
                    if ((AceDllWrapped.ACECallbackArchiveStates)arcStatus.Code == AceDllWrapped.ACECallbackArchiveStates.STATE_START_ARCHIVE)
                        return HandleStateStartArchive(arcStatus);
                    return 0;
                case AceDllWrapped.ACECallbackStructProc.StructProc_ArchivedFile:
                    AceDllWrapped.sACECallbackArchivedFileStruc fileStatus = (AceDllWrapped.sACECallbackArchivedFileStruc)Marshal.PtrToStructure(State, typeof(AceDllWrapped.sACECallbackArchivedFileStruc));
                    // Only the start-of-file state is handled. It sets processingFile and
                    // processingAction, which the progress and CRC branches then use.
                    if ((AceDllWrapped.ACECallbackArchivedFileStates)fileStatus.Code == AceDllWrapped.ACECallbackArchivedFileStates.STATE_START_FILE)
                        return HandleStateStartFile(fileStatus);
                    return 0;
                case AceDllWrapped.ACECallbackStructProc.StructProc_Progress:
                    AceDllWrapped.sACECallbackProgressStruc progressStatus = (AceDllWrapped.sACECallbackProgressStruc)Marshal.PtrToStructure(State, typeof(AceDllWrapped.sACECallbackProgressStruc));

                    if ((AceDllWrapped.ACECallbackProgressStates)progressStatus.Code == AceDllWrapped.ACECallbackProgressStates.PROGRESS_DATA)
                    {
                        AceDllWrapped.sACEProgressDataStruc progressData = (AceDllWrapped.sACEProgressDataStruc)Marshal.PtrToStructure(progressStatus.ProgressData, typeof(AceDllWrapped.sACEProgressDataStruc));
                        // Percent of the total work so far, for example 512 of 2048 bytes gives
                        // 25; a total of 0 gives 100. Below, the cast to UInt16 truncates, so 99.9
                        // becomes 99.
                        float currentProgress = progressData.TotalSize == 0 ? 100 : ((float)progressData.TotalProcessedSize / (float)progressData.TotalSize) * 100;

                        // Progress is dropped when no handler is attached, but the percentage is
                        // still computed.
                        if (arc.OnProgress != null)
                            arc.OnProgress(arc, new ProgressEventArgs(arc, 100, (UInt16)currentProgress, processingFile));
                    }
                    return 0;
                case AceDllWrapped.ACECallbackStructProc.StructProc_CRC:
                    AceDllWrapped.sACECallbackCRCCheckStruc crcStatus = (AceDllWrapped.sACECallbackCRCCheckStruc)Marshal.PtrToStructure(State, typeof(AceDllWrapped.sACECallbackCRCCheckStruc));

                    // A CRC result is shown only for a file started under test or extract, and
                    // only for the CRC_DATA code. CRCOk picks the success or failure message.
                    if (processingAction != "")
                        if ((AceDllWrapped.ACECallbackCRCCheckStates)crcStatus.Code == AceDllWrapped.ACECallbackCRCCheckStates.CRC_DATA)
                            if (crcStatus.CRCOk)
                                arc.DispMessage(Defines.ErrorMessage("PROCESSOK"), processingFile);
                            else
                                arc.DispMessage(Defines.ErrorMessage("PROCESSFAIL"), processingFile);
                    break;
                default:
                    break;
            }

            return 0;
        }
        /// <summary>
        /// Out-of-memory and no-disk-space errors are shown with the archive name and return 0. Any
        /// other global error shows the undefined-error message and returns 2.
        /// </summary>
        public static int HandleErrorGlobal(AceDllWrapped.sACECallbackGlobalStruc Global)
        {
            switch ((AceDllWrapped.ACECallbackGlobalErrors)Global.Code)
            {
                case AceDllWrapped.ACECallbackGlobalErrors.ERROR_NOMEMORY:
                    arc.DispError(Defines.ErrorMessage("NOMEMORY"), arc.ArchiveName);
                    return 0;
                case AceDllWrapped.ACECallbackGlobalErrors.ERROR_NODISKSPACE:
                    arc.DispError(Defines.ErrorMessage("NODISKSPACE"), arc.ArchiveName);
                    return 0;
            }
            arc.DispError(Defines.ErrorMessage("UNDEFERROR"), arc.ArchiveName);

            return 2;
        }
        /// <summary>
        /// The archive name for the message comes from the library's archive data, not from arc, so
        /// messages name the archive the library is working on. Every listed code returns 0 and
        /// only the default returns 2.
        /// </summary>
        public static int HandleErrorArchive(AceDllWrapped.sACECallbackArchiveStruc Archive)
        {
            AceDllWrapped.sACEGlobalDataStruc globalData = (AceDllWrapped.sACEGlobalDataStruc)Marshal.PtrToStructure(Archive.GlobalData, typeof(AceDllWrapped.sACEGlobalDataStruc));
            AceDllWrapped.sACEArchiveDataStruc archiveData = (AceDllWrapped.sACEArchiveDataStruc)Marshal.PtrToStructure(Archive.ArchiveData, typeof(AceDllWrapped.sACEArchiveDataStruc));

            String srcArchiveName = archiveData.ArchiveName;

            switch ((AceDllWrapped.ACECallbackArchiveErrors)Archive.Code)
            {
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_AV:
                    arc.DispError(Defines.ErrorMessage("AVERROR"), srcArchiveName);
                    return 0;
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_LISTFAIL:
                    arc.DispError(Defines.ErrorMessage("LISTERROR"), srcArchiveName);
                    return 0;
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_NOFILE:
                    arc.DispError(Defines.ErrorMessage("READERROR"), srcArchiveName);
                    return 0;
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_DAMAGED_HEADER:
                    arc.DispError(Defines.ErrorMessage("HEADERBROKE"), srcArchiveName);
                    return 0;
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_NOT_SPECIFIED_ARCHIVE:
                    arc.DispError(Defines.ErrorMessage("NOTSPECIFY"), srcArchiveName);
                    return 0;
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_NOT_ARCHIVE:
                    arc.DispError(Defines.ErrorMessage("NOTARC"), srcArchiveName);
                    return 0;
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_UNKNOWN_VERSION:
                    arc.DispError(Defines.ErrorMessage("WRONGVER"), srcArchiveName);
                    return 0;
                // ERROR_GENERAL and ERROR_NOT_OWN map to the same read-only message.
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_GENERAL:
                    arc.DispError(Defines.ErrorMessage("READONLY"), srcArchiveName);
                    return 0;
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_NOT_OWN:
                    arc.DispError(Defines.ErrorMessage("READONLY"), srcArchiveName);
                    return 0;
                // This code shows two messages: a read error and then a repair notice.
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_CANT_BE_DELETED:
                    arc.DispError(Defines.ErrorMessage("READERROR"), srcArchiveName);
                    arc.DispMessage(Defines.ErrorMessage("PROCESSREPAIR"), srcArchiveName);
                    return 0;
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_FILE_EXIST:
                    arc.DispError(Defines.ErrorMessage("EXIST"), srcArchiveName);
                    return 0;
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_CANT_OPEN:
                    arc.DispError(Defines.ErrorMessage("CANTOPEN"), srcArchiveName);
                    return 0;
                case AceDllWrapped.ACECallbackArchiveErrors.ERROR_CANT_OPEN_TEMP:
                    arc.DispError(Defines.ErrorMessage("COPYTEMP"), srcArchiveName);
                    return 0;
                default:
                    arc.DispError(Defines.ErrorMessage("UNDEFERROR"), srcArchiveName);

                    return 2;
            }
        }
        /// <summary>
        /// Six codes show their own message and return 0. ERROR_EXTRACT, ERROR_INVALID_NAME,
        /// ERROR_TOO_LONG_FILENAME and ERROR_GENERAL break out of the switch, so they end the same
        /// way as unlisted codes: the undefined-error message and a result of 2.
        /// </summary>
        public static int HandleErrorArchivedFile(AceDllWrapped.sACECallbackArchivedFileStruc ArchivedFile)
        {
            AceDllWrapped.sACEGlobalDataStruc globalData = (AceDllWrapped.sACEGlobalDataStruc)Marshal.PtrToStructure(ArchivedFile.GlobalData, typeof(AceDllWrapped.sACEGlobalDataStruc));
            AceDllWrapped.sACEArchiveDataStruc archiveData = (AceDllWrapped.sACEArchiveDataStruc)Marshal.PtrToStructure(ArchivedFile.ArchiveData, typeof(AceDllWrapped.sACEArchiveDataStruc));
            AceDllWrapped.sACEFileDataStruc fileData = (AceDllWrapped.sACEFileDataStruc)Marshal.PtrToStructure(ArchivedFile.FileData, typeof(AceDllWrapped.sACEFileDataStruc));

            string srcFileName = fileData.SourceFileName;

            switch ((AceDllWrapped.ACECallbackArchivedFileErrors)ArchivedFile.Code)
            {
                case AceDllWrapped.ACECallbackArchivedFileErrors.ERROR_FILE_SAME_NAME:
                    arc.DispError(Defines.ErrorMessage("SAMENAME"), srcFileName);
                    return 0;
                // A CRC error is reported with the same cannot-write message as ERROR_NOTWRITE and
                // ERROR_ANY.
                case AceDllWrapped.ACECallbackArchivedFileErrors.ERROR_CRC:
                    arc.DispError(Defines.ErrorMessage("CANTWRITE"), srcFileName);
                    return 0;
                case AceDllWrapped.ACECallbackArchivedFileErrors.ERROR_NOTWRITE:
                    arc.DispError(Defines.ErrorMessage("CANTWRITE"), srcFileName);
                    return 0;
                case AceDllWrapped.ACECallbackArchivedFileErrors.ERROR_NO_NEED:
                    arc.DispError(Defines.ErrorMessage("NOSUPPORT"), srcFileName);
                    return 0;
                case AceDllWrapped.ACECallbackArchivedFileErrors.ERROR_NODISKSPACE:
                    arc.DispError(Defines.ErrorMessage("NODISKSPACE"), srcFileName);
                    return 0;
                case AceDllWrapped.ACECallbackArchivedFileErrors.ERROR_ANY:
                    arc.DispError(Defines.ErrorMessage("CANTWRITE"), srcFileName);
                    return 0;
                case AceDllWrapped.ACECallbackArchivedFileErrors.ERROR_EXTRACT:
                    break;
                case AceDllWrapped.ACECallbackArchivedFileErrors.ERROR_INVALID_NAME:
                    break;
                case AceDllWrapped.ACECallbackArchivedFileErrors.ERROR_TOO_LONG_FILENAME:
                    break;
                case AceDllWrapped.ACECallbackArchivedFileErrors.ERROR_GENERAL:
                    break;
            }

            arc.DispError(Defines.ErrorMessage("UNDEFERROR"), srcFileName);

            return 2;
        }
        /// <summary>
        /// Every real-file error is treated the same way: the undefined-error message with no name,
        /// and a result of 2.
        /// </summary>
        public static int HandleErrorRealFile(AceDllWrapped.sACECallbackRealFileStruc ErrorRealFile)
        {
            AceDllWrapped.sACEGlobalDataStruc globalData = (AceDllWrapped.sACEGlobalDataStruc)Marshal.PtrToStructure(ErrorRealFile.GlobalData, typeof(AceDllWrapped.sACEGlobalDataStruc));
            AceDllWrapped.sACEArchiveDataStruc archiveData = (AceDllWrapped.sACEArchiveDataStruc)Marshal.PtrToStructure(ErrorRealFile.ArchiveData, typeof(AceDllWrapped.sACEArchiveDataStruc));

            arc.DispError(Defines.ErrorMessage("UNDEFERROR"), "");

            return 2;
        }
        /// <summary>
        /// Takes the structure by reference because the out-of-space case changes it. ErrorProc
        /// writes the changed copy back to native memory after this returns.
        /// </summary>
        public static int HandleErrorSpace(ref AceDllWrapped.sACECallbackSpaceStruc ErrorSpace)
        {
            switch ((AceDllWrapped.ACECallbackSpaceErrors)ErrorSpace.Code)
            {
                case AceDllWrapped.ACECallbackSpaceErrors.ERROR_NOSPACE:
                    arc.DispError(Defines.ErrorMessage("COPYTEMP"), "");
                    arc.DispError(Defines.ErrorMessage("NODISKSPACE"), "");
                    // Directory is replaced with the temporary path so the library gets a new
                    // location to use; the result is 0 only in this case.
                    ErrorSpace.Directory = Utils.GetTempPath();
                    return 0;
            }
            arc.DispError(Defines.ErrorMessage("UNDEFERROR"), "");

            return 2;
        }
        /// <summary>
        /// Only ERROR_SFX_INVALID is handled: it is shown as a not-an-archive error and returns 0.
        /// Every other code returns 2.
        /// </summary>
        public static int HandleErrorSFXFile(AceDllWrapped.sACECallbackSFXFileStruc ErrorSFXFile)
        {
            switch ((AceDllWrapped.ACECallbackSFXFileErrors)ErrorSFXFile.Code)
            {
                case AceDllWrapped.ACECallbackSFXFileErrors.ERROR_SFX_INVALID:
                    arc.DispError(Defines.ErrorMessage("NOTARC"), "");
                    return 0;
            }
            arc.DispError(Defines.ErrorMessage("UNDEFERROR"), "");

            return 2;
        }
        /// <summary>
        /// Entry point for error callbacks. The pointer is first read with the global layout to
        /// learn StructureType, then read again with the matching layout and passed to a handler.
        /// An unknown type returns 2 without any message.
        /// </summary>
        public static int ErrorProc(IntPtr Error)
        {
            int result = 0;

            AceDllWrapped.sACECallbackGlobalStruc globalStruc = (AceDllWrapped.sACECallbackGlobalStruc)Marshal.PtrToStructure(Error, typeof(AceDllWrapped.sACECallbackGlobalStruc));
            switch ((AceDllWrapped.ACECallbackStructProc)globalStruc.StructureType)
            {
                case AceDllWrapped.ACECallbackStructProc.StructProc_Global:
                    result = HandleErrorGlobal(globalStruc);
                    break;
                case AceDllWrapped.ACECallbackStructProc.StructProc_Archive:
                    AceDllWrapped.sACECallbackArchiveStruc archiveStruc = (AceDllWrapped.sACECallbackArchiveStruc)Marshal.PtrToStructure(Error, typeof(AceDllWrapped.sACECallbackArchiveStruc));
                    result = HandleErrorArchive(archiveStruc);
                    break;
                case AceDllWrapped.ACECallbackStructProc.StructProc_ArchivedFile:
                    AceDllWrapped.sACECallbackArchivedFileStruc fileStruc = (AceDllWrapped.sACECallbackArchivedFileStruc)Marshal.PtrToStructure(Error, typeof(AceDllWrapped.sACECallbackArchivedFileStruc));
                    result = HandleErrorArchivedFile(fileStruc);
                    break;
                case AceDllWrapped.ACECallbackStructProc.StructProc_RealFile:
                    AceDllWrapped.sACECallbackRealFileStruc realFilesStruc = (AceDllWrapped.sACECallbackRealFileStruc)Marshal.PtrToStructure(Error, typeof(AceDllWrapped.sACECallbackRealFileStruc));
                    result = HandleErrorRealFile(realFilesStruc);
                    break;
                case AceDllWrapped.ACECallbackStructProc.StructProc_TempSpace:
                    AceDllWrapped.sACECallbackSpaceStruc spaceStruc = (AceDllWrapped.sACECallbackSpaceStruc)Marshal.PtrToStructure(Error, typeof(AceDllWrapped.sACECallbackSpaceStruc));
                    result = HandleErrorSpace(ref spaceStruc);
                    // Marshalling gives a managed copy, so without this write-back the Directory
                    // set in HandleErrorSpace would never reach the library. Passing false leaves
                    // the fields already in that memory as they are before overwriting them.
                    Marshal.StructureToPtr(spaceStruc, Error, false);
                    break;
                case AceDllWrapped.ACECallbackStructProc.StructProc_SFXFile:
                    AceDllWrapped.sACECallbackSFXFileStruc sfxStruc = (AceDllWrapped.sACECallbackSFXFileStruc)Marshal.PtrToStructure(Error, typeof(AceDllWrapped.sACECallbackSFXFileStruc));
                    result = HandleErrorSFXFile(sfxStruc);
                    break;
                default:
                    result = 2;
                    break;
            }

            return result;
        }
        /// <summary>
        /// Every global request is answered with the undefined-error message and 2.
        /// </summary>
        public static int HandleRequestGlobal(AceDllWrapped.sACECallbackGlobalStruc Request)
        {
            AceDllWrapped.sACEGlobalDataStruc globalData = (AceDllWrapped.sACEGlobalDataStruc)Marshal.PtrToStructure(Request.GlobalData, typeof(AceDllWrapped.sACEGlobalDataStruc));

            arc.DispError(Defines.ErrorMessage("UNDEFERROR"), arc.ArchiveName);

            return 2;
        }
        public static int HandleRequestArchive(AceDllWrapped.sACECallbackArchiveStruc Request)
        {
            AceDllWrapped.sACEGlobalDataStruc globalData = (AceDllWrapped.sACEGlobalDataStruc)Marshal.PtrToStructure(Request.GlobalData, typeof(AceDllWrapped.sACEGlobalDataStruc));
            AceDllWrapped.sACEArchiveDataStruc archiveData = (AceDllWrapped.sACEArchiveDataStruc)Marshal.PtrToStructure(Request.ArchiveData, typeof(AceDllWrapped.sACEArchiveDataStruc));

            // Only a volume change is handled: it shows a message naming the archive from the
            // library's data and returns 0. Every other archive request shows the unknown-request
            // message and returns 2.
            switch ((AceDllWrapped.ACECallbackArchiveRequests)Request.Code)
            {
                case AceDllWrapped.ACECallbackArchiveRequests.REQUEST_CHANGE_VOLUME:
                    arc.DispError(Defines.ErrorMessage("VOLUMECHANGE"), archiveData.ArchiveName);
                    return 0;
            }

            arc.DispError(Defines.ErrorMessage("UNKREQ"), arc.ArchiveName);

            return 2;
        }
        public static int HandleRequestArchivedFile(AceDllWrapped.sACECallbackArchivedFileStruc ArchivedFile)
        {
            AceDllWrapped.sACEGlobalDataStruc globalData = (AceDllWrapped.sACEGlobalDataStruc)Marshal.PtrToStructure(ArchivedFile.GlobalData, typeof(AceDllWrapped.sACEGlobalDataStruc));
            AceDllWrapped.sACEArchiveDataStruc archiveData = (AceDllWrapped.sACEArchiveDataStruc)Marshal.PtrToStructure(ArchivedFile.ArchiveData, typeof(AceDllWrapped.sACEArchiveDataStruc));
            AceDllWrapped.sACEFileDataStruc fileData = (AceDllWrapped.sACEFileDataStruc)Marshal.PtrToStructure(ArchivedFile.FileData, typeof(AceDllWrapped.sACEFileDataStruc));

            switch ((AceDllWrapped.ACECallbackArchivedFileRequests)ArchivedFile.Code)
            {
                // Requests for the next file are always answered with 2.
                case AceDllWrapped.ACECallbackArchivedFileRequests.REQUEST_NEXT_FILE:
                    return 2;
                case AceDllWrapped.ACECallbackArchivedFileRequests.REQUEST_DECRYPT_PASSWORD:
                    // If the library already holds the password given to Extract, the user is
                    // asked through OnPassword, and a missing handler returns 2. Otherwise the
                    // Extract password is supplied. For example, with "abc" given to Extract and
                    // something else held, "abc" is set. If a request arrives while "abc" is held,
                    // the typed password is used instead.
                    if (globalData.DecryptPassword == extractPassword)
                    {
                        PasswordEventArgs pwdData = new PasswordEventArgs(arc, fileData.SourceFileName);
                        if (arc.OnPassword == null)
                            return 2;
                        arc.OnPassword(arc, ref pwdData);

                        globalData.DecryptPassword = pwdData.Password;
                    }
                    else
                    {
                        globalData.DecryptPassword = extractPassword;
                    }
                    // Copies the changed password into the library's global data. Passing true
                    // first releases the memory held by the old fields, so the old unmanaged
                    // string is freed before the new one is written.
                    Marshal.StructureToPtr(globalData, ArchivedFile.GlobalData, true);

                    // An empty password, for example an empty entry at the prompt, is answered
                    // with 2; any other value returns 0.
                    if (globalData.DecryptPassword != "")
                        return 0;
                    else
                        return 2;
            }

            arc.DispError(Defines.ErrorMessage("UNKREQ"), arc.ArchiveName);

            return 2;
        }
        /// <summary>
        /// Truncate requests are accepted with 0. Any other real-file request shows the
        /// unknown-request message and returns 2.
        /// </summary>
        public static int HandleRequestRealFile(AceDllWrapped.sACECallbackRealFileStruc RealFile)
        {
            AceDllWrapped.sACEGlobalDataStruc globalData = (AceDllWrapped.sACEGlobalDataStruc)Marshal.PtrToStructure(RealFile.GlobalData, typeof(AceDllWrapped.sACEGlobalDataStruc));
            AceDllWrapped.sACEArchiveDataStruc archiveData = (AceDllWrapped.sACEArchiveDataStruc)Marshal.PtrToStructure(RealFile.ArchiveData, typeof(AceDllWrapped.sACEArchiveDataStruc));

            switch ((AceDllWrapped.ACECallbackRealFileRequests)RealFile.Code)
            {
                case AceDllWrapped.ACECallbackRealFileRequests.REQUEST_TRUNC:
                    return 0;
            }

            arc.DispError(Defines.ErrorMessage("UNKREQ"), arc.ArchiveName);

            return 2;
        }
        /// <summary>
        /// Entry point for request callbacks. The pointer is read with the global layout to learn
        /// StructureType, then read again with the matching layout and handed to a handler, whose
        /// result is returned unchanged. An unknown type returns 2 without any message.
        /// </summary>
        public static int RequestProc(IntPtr Request)
        {
            AceDllWrapped.sACECallbackGlobalStruc requestStruct = (AceDllWrapped.sACECallbackGlobalStruc)Marshal.PtrToStructure(Request, typeof(AceDllWrapped.sACECallbackGlobalStruc));
            switch ((AceDllWrapped.ACECallbackStructProc)requestStruct.StructureType)
            {
                case AceDllWrapped.ACECallbackStructProc.StructProc_Global:
                    return HandleRequestGlobal(requestStruct);
                case AceDllWrapped.ACECallbackStructProc.StructProc_Archive:
                    AceDllWrapped.sACECallbackArchiveStruc requestArchiveStruct = (AceDllWrapped.sACECallbackArchiveStruc)Marshal.PtrToStructure(Request, typeof(AceDllWrapped.sACECallbackArchiveStruc));
                    return HandleRequestArchive(requestArchiveStruct);
                case AceDllWrapped.ACECallbackStructProc.StructProc_ArchivedFile:
                    AceDllWrapped.sACECallbackArchivedFileStruc requestFileStruct = (AceDllWrapped.sACECallbackArchivedFileStruc)Marshal.PtrToStructure(Request, typeof(AceDllWrapped.sACECallbackArchivedFileStruc));

                    return HandleRequestArchivedFile(requestFileStruct);
                case AceDllWrapped.ACECallbackStructProc.StructProc_RealFile:
                    AceDllWrapped.sACECallbackRealFileStruc requestRealStruct = (AceDllWrapped.sACECallbackRealFileStruc)Marshal.PtrToStructure(Request, typeof(AceDllWrapped.sACECallbackRealFileStruc));

                    return HandleRequestRealFile(requestRealStruct);
                default:
                    return 2;
            }
        }
    }
}
