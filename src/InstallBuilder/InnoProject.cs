/*
 * Converts between a sectioned text script in the Inno Setup style and the ProjectData model
 * inherited from InstallProject. Read first sorts the script's lines into private lists by section
 * header, then parses the Setup, Files, Icons and Registry lists in that order, each setting
 * values on or adding entries to Data, and finally recomputes the header length. Setup must be
 * parsed before Files and Icons because they encode paths against Data.InstallDir, and Files
 * before Icons because an icon finds its target among the files already added. Write goes the
 * other way, emitting the four sections from Data in the same order.
 */
using System;
using System.IO;
using System.Collections;

namespace NorvaVia.InstallBuilder
{
    class InnoProject : InstallProject
    {
        /// <summary>
        /// Raw lines for each section, filled by ReadSections and consumed by the matching
        /// Read...Section method; every line is already comment-stripped and trimmed, and blank
        /// lines are kept.
        /// </summary>
        private ArrayList Setup = new ArrayList();
        private ArrayList Files = new ArrayList();
        private ArrayList Icons = new ArrayList();
        private ArrayList Registry = new ArrayList();
        /// <summary>
        /// Gets lines that come before the first section header or under any header other than the
        /// four known ones.
        /// </summary>
        private ArrayList Unknown = new ArrayList();
        /// <summary>
        /// Set from a "SetupFile" key in the Setup section; keeps EncodedXml when that key is
        /// absent.
        /// </summary>
        public SetupFileType SetupFile = SetupFileType.EncodedXml;

        public InnoProject()
        {
            // Starts from an empty model, so Read fills a fresh project.
            this.Data = new ProjectData();
        }

        public InnoProject(ProjectData value)
        {
            // Wraps an existing model; reading a script into it adds entries to whatever it
            // already holds.
            this.Data = value;
        }

        /// <summary>
        /// Any text that begins with "[" and contains a "]" counts, so "[custom]" and "[x] extra"
        /// both qualify; ReadSections passes lines that are already lowercased and trimmed.
        /// </summary>
        public bool IsSection(string value)
        {
            // [<Section>], but at least [] because 2 characters.
            if (value.IndexOf("[") == 0)
                if (value.IndexOf("]") != -1)
                    return true;
            return false;
        }

        /// <summary>
        /// A line whose first non-blank character is ';' becomes empty; otherwise everything from
        /// the first "//" on is dropped, e.g. "AppName=Foo // note" gives "AppName=Foo", and the
        /// result is always trimmed.
        /// </summary>
        public string RemoveComments(string input)
        {
            // Remove comments
            if (input.Trim().StartsWith(";")) return "";
            int i = input.IndexOf("//");
            if (i != -1)
                return input.Substring(0, i).Trim();
            else
                return input.Trim();
        }

        public void ReadSections(StreamReader reader)
        {
            // Lines that come before any recognised header go to Unknown.
            ArrayList currentCont = Unknown;

            // Emptying the lists first keeps a second Read from parsing lines left over from an
            // earlier script.
            Setup.Clear();
            Files.Clear();
            Icons.Clear();
            Registry.Clear();
            Unknown.Clear();
            while (!reader.EndOfStream)
            {
                string l = RemoveComments(reader.ReadLine());
                // Headers are matched without regard to case, so "[FILES]" and "[Files]" select
                // the same list, while the stored line l keeps its original case.
                string value = l.ToLower().Trim();
                if (value == "[setup]")
                {
                    currentCont = Setup;
                }
                else if (value == "[files]")
                {
                    currentCont = Files;
                }
                else if (value == "[icons]")
                {
                    currentCont = Icons;
                }
                else if (value == "[registry]")
                {
                    currentCont = Registry;
                }
                else if (IsSection(value))
                {
                    currentCont = Unknown;
                }
                else
                    // This is the normal condition...
                    currentCont.Add(l);
            }
        }

        /// <summary>
        /// Each line is split at its first '=': "AppName=My App" gives key "AppName" and value "My
        /// App". The key is lowercased but not trimmed, so "AppName = My App" matches none of the
        /// known keys; lines without '=' and unknown keys are skipped, and a repeated key
        /// overwrites the earlier value.
        /// </summary>
        public void ReadSetupSection()
        {
            for (int i = 0; i < Setup.Count; i++)
            {
                string l = (string)Setup[i];
                if (l.IndexOf("=") != -1)
                {
                    string param = l.Substring(0, l.IndexOf("="));
                    string value = l.Substring(param.Length + 1, (l.Length - param.Length - 1));
                    if (param.ToLower() == "appname")
                    {
                        Data.AppName.Value = value;
                    }
                    else if (param.ToLower() == "author")
                    {
                        Data.Provider.Value = value;
                    }
                    else if (param.ToLower() == "defaultdirname")
                    {
                        // Must be set before files and icons are parsed, because both encode their
                        // paths against InstallDir.
                        Data.InstallDir = value;
                    }
                    else if (param.ToLower() == "description")
                    {
                        Data.Description = value;
                    }
                    else if (param.ToLower() == "targetplatform")
                    {
                        Data.TargetArchitecture = Tools.Str2ProcessorType(value);
                    }
                    else if (param.ToLower() == "setupfile")
                    {
                        SetupFile = Tools.Str2SetupFileType(value);
                    }
                }
            }
        }

        public void WriteSetupSection(StreamWriter writer)
        {
            writer.Write("[Setup]\r\n");
            writer.WriteLine(string.Format("AppName={0}", Data.AppName.Value));
            writer.WriteLine(string.Format("Author={0}", Data.Provider.Value));
            writer.WriteLine(string.Format("TargetPlatform={0}", Convert.ToString(Data.TargetArchitecture)));
            // When the model holds a string with ID 1, it is decoded against InstallDir and used
            // as DefaultDirName; otherwise the default is "{pf}\" plus the application name, e.g.
            // AppName "Foo" gives "{pf}\Foo".
            StringEntry e = Data.Strings.ID(1);
            string value;
            if (e != null)
            {
                value = DirEntry.DecodeDirectory2(e.Value, Data.InstallDir);
            }
            else
            {
                value = "{pf}\\" + Data.AppName.Value;
            }
            writer.WriteLine(string.Format("DefaultDirName={0}", value));
            writer.WriteLine("");
        }

        /// <summary>
        /// Parses one entry line of "Key: value" pairs separated by ';'. Each pair splits at its
        /// first ':' only, so Source: "C:\a.dll" keeps the drive colon in its value. Keys are
        /// trimmed and lowercased, and a value that starts with a quote loses its first and last
        /// characters, e.g. Source: "a.dll"; DestDir: "{app}" yields source=a.dll and
        /// destdir={app}. Pairs without ':' are ignored, and a key repeated in one line makes
        /// Hashtable.Add throw.
        /// </summary>
        public static Hashtable ReadEntry(string line)
        {
            Hashtable h = new Hashtable();
            string[] listEntries = line.Split(new char[] { ';' });
            foreach (string v in listEntries)
            {
                string[] kp = v.Split(new char[] { ':' }, 2);
                if (kp.Length >= 2)
                {
                    string Key = kp[0].Trim().ToLower();
                    string value = kp[1].Trim();
                    if (value.Length >= 2 && value[0] == '\"')
                    {
                        value = value.Substring(1, value.Length - 2);
                    }
                    h.Add(Key, value);
                }
            }
            return h;
        }

        /// <summary>
        /// Each line needs both Source and DestDir; a line missing either one, including a blank
        /// line, adds nothing. The file-name part of Source may be a wildcard pattern, so one line
        /// can add several files.
        /// </summary>
        public void ReadFilesSection()
        {
            for (int i = 0; i < Files.Count; i++)
            {
                string l = (string)Files[i];


                // Strings used
                string FDir = "";
                string FSrc = "";
                string FDst = "";
                string FFlags = "";

                // Parse format
                Hashtable fileLine = ReadEntry(l);
                foreach (DictionaryEntry h in fileLine)
                {
                    if ((string)h.Key == "source")
                    {
                        FSrc = (string)h.Value;
                    }
                    else if ((string)h.Key == "destdir")
                    {
                        FDir = (string)h.Value;
                    }
                    else if ((string)h.Key == "destfile")
                    {
                        FDst = (string)h.Value;
                    }
                    else if ((string)h.Key == "flags")
                    {
                        FFlags = ((string)h.Value).ToLower();
                    }
                }

                // Add To Project Data

                if (FSrc != "")
                    if (FDir != "")
                    {
                        // The directory from ExtractFilePath is listed using the part from
                        // ExtractFileName as the search pattern; a relative directory resolves
                        // against the process's current directory, and a directory that does not
                        // exist makes GetFiles throw.
                        DirectoryInfo dir = new DirectoryInfo(Tools.ExtractFilePath(FSrc));
                        FileInfo[] source = dir.GetFiles(Tools.ExtractFileName(FSrc));

                        // Only one overwrite mode is kept: the first that matches in this order,
                        // found by substring search in the lowercased Flags value.
                        // "nooverwriteifnewer" is tested before "nooverwrite" because the latter
                        // is a substring of it and would otherwise win.
                        uint flags = 0;

                        // Set Overwrite Flags
                        if (FFlags.IndexOf("noskip") > -1)
                        {
                            flags = (uint)FileEntry.FileFlags.NoSkip;
                        }
                        else if (FFlags.IndexOf("nooverwriteifnewer") > -1)
                        {
                            flags = (uint)FileEntry.FileFlags.NoOverwriteIfNewer;
                        }
                        else if (FFlags.IndexOf("nooverwrite") > -1)
                        {
                            flags = (uint)FileEntry.FileFlags.NoOverwrite;
                        }
                        else if (FFlags.IndexOf("overwriteifexists") > -1)
                        {
                            flags = (uint)FileEntry.FileFlags.OverwriteIfExists;
                        }
                        else if (FFlags.IndexOf("nodatecheck") > -1)
                        {
                            flags = (uint)FileEntry.FileFlags.NoDateCheck;
                        }

                        // Self Register
                        if (FFlags.IndexOf("selfregister") > -1)
                        {
                            // SelfRegister and Shared are added on top of whichever overwrite mode
                            // was chosen.
                            flags += (uint)FileEntry.FileFlags.SelfRegister;
                        }

                        // Shared
                        if (FFlags.IndexOf("shared") > -1)
                        {
                            flags += (uint)FileEntry.FileFlags.Shared;
                        }

                        // Add Files
                        if (source.Length == 0)
                        {
                            // A pattern that matches no file stops the whole read instead of being
                            // skipped.
                            throw new FileNotFoundException(FSrc + " Not Found!", FSrc);
                        }
                        // A fixed DestFile would give every matched file the same name, so it is
                        // rejected when the pattern matches more than one file.
                        if ((FDst != "") && (source.Length > 1))
                            throw new Exception("DestFile not supported for Source with Wildcards!");

                        foreach (FileInfo f in source)
                        {
                            string fnm = Tools.ExtractFileName(f.FullName);
                            string dfnm = "";

                            if (FDst != "")
                            {
                                dfnm = FDst;
                            }
                            else
                            {
                                dfnm = fnm;
                            }

                            // Legacy Files
                            Data.Files.AddFile(FDir, ref dfnm, f.FullName, flags);

                            // New Files
                            if (FDst != "")
                            {
                                dfnm = FDst;
                            }
                            else
                            {
                                dfnm = fnm;
                            }
                            fnm = FDir + "\\" + dfnm;
                            fnm = DirEntry.EncodeDirectory(fnm, Data.InstallDir);
                        }
                    }
            }
        }

        /// <summary>
        /// Writes one entry for each file in Data.Files by position, with DestDir taken from the
        /// file's directory string and decoded against InstallDir.
        /// </summary>
        public void WriteFilesSection(StreamWriter writer)
        {
            writer.WriteLine("[Files]");
            for (int i = 0; i < Data.Files.Count; i++)
            {
                FileEntry e = Data.Files.File((short)i);
                DirEntry dir = Data.Dirs.ID(e.DirID);
                string sdir = DirEntry.DecodeDirectory(Data.Strings.ParseString(dir.Value), Data.InstallDir);
                string ssrc = e.SourcePath;
                string attr = "";
                // Flags collects the entry type's name when the type is not Normal, then "Shared"
                // and "SelfRegister", separated by spaces, e.g. "Shared SelfRegister"; the Flags
                // pair is left out when nothing was collected or the result is exactly "0".
                if (e.Type != FileEntry.FileEntryType.Normal) attr = Convert.ToString(e.Type) + " ";
                if (e.IsShared) attr += "Shared ";
                if (e.IsSelfRegister) attr += "SelfRegister";
                attr = attr.Trim();
                if ((attr != "") && (attr != "0"))
                    writer.WriteLine(string.Format("Source: \"{0}\"; DestDir: \"{1}\"; DestFile:\"{2}\"; Flags: \"{3}\"", ssrc, sdir, e.Value, attr));
                else
                    writer.WriteLine(string.Format("Source: \"{0}\"; DestDir: \"{1}\"; DestFile:\"{2}\"", ssrc, sdir, e.Value));

            }
            writer.WriteLine("");
        }

        /// <summary>
        /// Each line needs Name and Filename. A Name that does not end in ".lnk", in any case, gets
        /// that suffix, so "{group}\App" becomes "{group}\App.lnk". Filename must name a file that
        /// ReadFilesSection already added, and a lookup whose FileID is 0 raises FormatException.
        /// </summary>
        public void ReadIconsSection()
        {
            for (int i = 0; i < Icons.Count; i++)
            {
                string l = (string)Icons[i];
                string Name = "";
                string FileName = "";

                Hashtable fileLine = ReadEntry(l);
                foreach (DictionaryEntry h in fileLine)
                {
                    if ((string)h.Key == "name")
                    {
                        Name = (string)h.Value;
                        if (!Name.ToLower().EndsWith(".lnk")) Name += ".lnk";
                    }
                    else if ((string)h.Key == "filename")
                    {
                        FileName = (string)h.Value;
                    }
                }

                if (Name != "")
                    if (FileName != "")
                    {

                        // Search File
                        string fnm = DirEntry.EncodeDirectory(FileName, Data.InstallDir);
                        fnm = DirEntry.EncodeDirectory(fnm, Data.InstallDir);
                        short fidx = Data.Files.File(fnm).FileID;
                        if (fidx != 0)
                        {
                            PPC30 b;
                            // The link name is split into a base directory b and the rest of the
                            // name, with the fixed second argument passed in place of InstallDir;
                            // b becomes the link's base, and the link points at the file found
                            // above.
                            string newName = DirEntry.DecodeDirectory(Name, "!@#$", out b);
                            Data.Links.AddLink(b, LinkType.file, fidx, newName);
                        }
                        else
                        {
                            throw new FormatException(FileName + " Not found in file section.");
                        }
                    }
            }
        }

        /// <summary>
        /// Each link's target is rebuilt from the model: a directory link uses its directory's
        /// string, and a file link joins its directory's string and file name with '\'. The link
        /// path is the base-directory enum name in braces plus the link's own string, e.g. base X
        /// and name App.lnk give "{X}\App.lnk", and both paths are decoded against InstallDir.
        /// </summary>
        public void WriteIconsSection(StreamWriter writer)
        {
            writer.WriteLine("[Icons]");
            for (int i = 0; i < Data.Links.Count; i++)
            {
                LinkEntry e = Data.Links.Link((short)i);
                string targetpath;
                if (e.LinkTargetType == LinkType.directory)
                {
                    DirEntry t = Data.Dirs.ID(e.LinkTargetID);
                    targetpath = Data.Strings.ParseString(t.Value);
                }
                else
                {
                    FileEntry f = Data.Files.ID(e.LinkTargetID);
                    DirEntry fd = Data.Dirs.ID(f.DirID);
                    targetpath = Data.Strings.ParseString(fd.Value) + "\\" + f.Value;
                }
                string linkpath = "{" + Convert.ToString(e.LinkBaseDir) + "}\\" + Data.Strings.ParseString(e.Value);
                targetpath = DirEntry.DecodeDirectory(targetpath, Data.InstallDir);
                linkpath = DirEntry.DecodeDirectory(linkpath, Data.InstallDir);
                writer.WriteLine(string.Format("Name: \"{0}\"; Filename: \"{1}\"", linkpath, targetpath));

            }
            writer.WriteLine("");
        }

        public void ReadRegistrySection()
        {
            for (int i = 0; i < Registry.Count; i++)
            {
                string l = (string)Registry[i];

                // registry entry defaults
                RegistryRoot Root = RegistryRoot.HKCU;
                // Keys missing from the line keep these defaults: root HKCU and an undefined value
                // type. Lines without Subkey are skipped.
                string SubKey = "";
                int ValueType = (int)KeyDataType._UNDEFINED;
                string ValueName = "";
                string ValueValue = "";
                // Parse entry
                Hashtable fileLine = ReadEntry(l);
                foreach (DictionaryEntry h in fileLine)
                {
                    if ((string)h.Key == "root")
                    {
                        Root = Tools.Str2RegistryRoot((string)h.Value);
                    }
                    else if ((string)h.Key == "subkey")
                    {
                        SubKey = (string)h.Value;
                    }
                    else if ((string)h.Key == "valuetype")
                    {
                        ValueType = Tools.Str2KeyDataType((string)h.Value);
                    }
                    else if ((string)h.Key == "valuename")
                    {
                        ValueName = (string)h.Value;
                    }
                    else if ((string)h.Key == "valuedata")
                    {
                        ValueValue = (string)h.Value;
                    }
                }
                // Add entry
                if (SubKey != "")
                {
                    // Only the exact, case-sensitive "{app}" in the data is replaced, not in the
                    // subkey.
                    ValueValue = ValueValue.Replace("{app}", "%InstallDir%");
                    int ValueDword = 0;
                    // Slots a type does not use still get one-element arrays, so AddRegKey never
                    // receives null here; the string form is passed for every type.
                    string[] ValueMultiString = new string[1];
                    byte[] ValueBinary = new byte[1];

                    // set values
                    switch (ValueType)
                    {
                        case (int)KeyDataType.REG_DWORD:
                            // Convert.ToInt32 throws FormatException for non-numeric text,
                            // including a missing ValueData, which stays "".
                            ValueDword = Convert.ToInt32(ValueValue);
                            break;
                        case (int)KeyDataType._UNDEFINED:
                            break;
                        case (int)KeyDataType.REG_MULTI_SZ:
                            ValueMultiString = FileTools.String2MultiString(ValueValue);
                            break;
                        case (int)KeyDataType.REG_BINARY:
                            ValueBinary = FileTools.String2ByteArray(ValueValue);
                            break;
                    }
                    Data.RegKeys.AddRegKey(Root, SubKey, ValueName, ValueType, ValueDword, ValueValue, ValueMultiString, ValueBinary);
                }
            }
        }

        /// <summary>
        /// The root and subkey come from the key's hive entry, looked up by HiveID, and not from
        /// the key itself.
        /// </summary>
        public void WriteRegistrySection(StreamWriter writer)
        {
            writer.WriteLine("[Registry]");
            for (int i = 0; i < Data.RegKeys.Count; i++)
            {
                RegKeyEntry e = Data.RegKeys.RegKey((short)i);
                RegHiveEntry h = Data.RegHives.ID(e.HiveID);
                string root = Convert.ToString(h.HiveRoot);
                // The type is written as the enum member's name without its first character, e.g.
                // _UNDEFINED becomes UNDEFINED.
                string valuetype = Convert.ToString((KeyDataType)e.KeyDataType).Substring(1);
                string valuename = e.KeyName;
                string subkey = Data.Strings.ParseString(h.Value);
                string valuedata;
                switch (e.KeyDataType)
                {
                    case (int)KeyDataType.REG_DWORD:
                        valuedata = Convert.ToString(e.Value_DWORD);
                        break;
                    case (int)KeyDataType._UNDEFINED:
                        valuedata = e.Value_String;
                        break;
                    case (int)KeyDataType.REG_MULTI_SZ:
                        valuedata = FileTools.MultiString2String(e.Value_Multi_String);
                        break;
                    case (int)KeyDataType.REG_BINARY:
                        // Binary data becomes uppercase hex with two digits per byte: 10 converts
                        // to "A" and is padded to "0A", and 255 gives "FF".
                        valuedata = "";
                        foreach (byte b in e.Value_Binary)
                        {
                            string hex = Convert.ToString(b, 16).ToUpper();
                            if (hex.Length % 2 == 1) hex = "0" + hex;
                            valuedata += hex;
                        }
                        break;
                    default:
                        // Data types not handled above are written with empty data.
                        valuedata = "";
                        break;
                }

                // Data of every type passes through DecodeDirectory against InstallDir; ValueName
                // is written without quotes.
                valuedata = DirEntry.DecodeDirectory(valuedata, Data.InstallDir);
                writer.WriteLine(string.Format("Root: {0}; Subkey: \"{1}\"; ValueType: {2}; ValueName: {3}; ValueData: \"{4}\"", root, subkey, valuetype, valuename, valuedata));

            }
            writer.WriteLine("");
        }

        public void Read(StreamReader reader)
        {
            ReadSections(reader);
            ReadSetupSection();
            ReadFilesSection();
            ReadIconsSection();
            ReadRegistrySection();
            // HeaderLength is recomputed only after every section has added its entries, so it
            // reflects the complete model.
            Data.HeaderLength = RecalculateOffset();
        }

        /// <summary>
        /// The writer is neither flushed nor closed here, so the caller must do that.
        /// </summary>
        public void Write(StreamWriter writer)
        {
            WriteSetupSection(writer);
            WriteFilesSection(writer);
            WriteIconsSection(writer);
            WriteRegistrySection(writer);

        }

        /// <summary>
        /// Looks up the file by its position index but its directory by ID. DestDir is the parsed
        /// directory string, not decoded against InstallDir as in WriteFilesSection, and
        /// RenameFileName comes from ShortPath.
        /// </summary>
        public void FileInfo(short index, out string SourceFileName, out string RenameFileName, out string DestDir, out string DestFileName)
        {
            SourceFileName = this.Data.Files.File(index).SourcePath;
            RenameFileName = this.Data.Files.File(index).ShortPath;
            FileEntry e = this.Data.Files.File(index);
            DirEntry d = this.Data.Dirs.ID(e.DirID);
            DestDir = this.Data.Strings.ParseString(d.Value);
            DestFileName = e.Value;
        }
    }
}
