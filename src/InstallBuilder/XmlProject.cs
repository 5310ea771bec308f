/*
 * Converts the shared project data to and from an XML provisioning document built from nested
 * "characteristic" elements with "parm" children. Write emits one root element holding three
 * characteristics in a fixed order: Install settings, then FileOperation with directories, files
 * and shortcuts, then Registry hives with their values. Read checks the root name and hands the
 * Install and FileOperation characteristics to readers that walk them with ReadSubtree while
 * testing the outer reader's current node. The writing helpers can leave elements open, so callers
 * must close them with WriteEndElement in matching order. Shortcuts are resolved by looking up
 * files already added, and the written order (directories and files before the shortcut folder)
 * provides this when the document is read back.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace NorvaVia.InstallBuilder
{
    /// <summary>
    /// Reads and writes the XML provisioning document, which is made of nested "characteristic"
    /// elements with "parm" children.
    /// </summary>
    class XmlProject : InstallProject
    {
        /// <summary>
        /// Starts from empty project data, for a document that will be read in.
        /// </summary>
        public XmlProject()
        {
            this.Data = new ProjectData();
        }

        /// <summary>
        /// Uses the given project data, so data loaded through another project type can be written
        /// in this format.
        /// </summary>
        public XmlProject(ProjectData value)
        {
            this.Data = value;
        }

        /// <summary>
        /// A parm with only a name acts as a flag whose presence alone matters; ReadParam records a
        /// null value for it because the value attribute is missing.
        /// </summary>
        public void WriteParam(XmlWriter writer, string ParamName)
        {
            writer.WriteStartElement("parm");
            writer.WriteAttributeString("name", ParamName);
            writer.WriteEndElement();
        }

        public void WriteParam(XmlWriter writer, string ParamName, string ParamValue)
        {
            writer.WriteStartElement("parm");
            writer.WriteAttributeString("name", ParamName);
            writer.WriteAttributeString("value", ParamValue);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The extra attribute carries qualifiers such as "translation" or "datatype" next to the
        /// value.
        /// </summary>
        public void WriteParam(XmlWriter writer, string ParamName, string ParamValue, string SecondParamKey, string SecondParamValue)
        {
            writer.WriteStartElement("parm");
            writer.WriteAttributeString("name", ParamName);
            writer.WriteAttributeString("value", ParamValue);
            writer.WriteAttributeString(SecondParamKey, SecondParamValue);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Used where a value needs both a datatype and a translation, as for a registry string
        /// holding the install directory token.
        /// </summary>
        public void WriteParam(XmlWriter writer, string ParamName, string ParamValue, string SecondParamKey, string SecondParamValue, string ThirdParamKey, string ThirdParamValue)
        {
            writer.WriteStartElement("parm");
            writer.WriteAttributeString("name", ParamName);
            writer.WriteAttributeString("value", ParamValue);
            writer.WriteAttributeString(SecondParamKey, SecondParamValue);
            writer.WriteAttributeString(ThirdParamKey, ThirdParamValue);
            writer.WriteEndElement();
        }

        /// <summary>
        /// When EndElement is false the element is left open, and the caller must close it with
        /// writer.WriteEndElement.
        /// </summary>
        public void WriteElement(XmlWriter writer, string ElementName, string[] ParamNames, string[] ParamValues, bool EndElement)
        {
            // Names and values are paired by index, so ParamValues must have at least as many
            // entries as ParamNames or an IndexOutOfRangeException is thrown.
            writer.WriteStartElement(ElementName);
            for (int i = 0; i < ParamNames.Length; i++)
            {
                writer.WriteAttributeString(ParamNames[i], ParamValues[i]);
            }
            if (EndElement) writer.WriteEndElement();
        }

        public void WriteSetupSection(XmlWriter writer)
        {
            writer.WriteStartElement("characteristic");
            writer.WriteAttributeString("type", "Install");

            WriteParam(writer, "InstallPhase", "Install");
            // Versions are written as "major.minor", which SplitOSVersion later requires to have
            // exactly one dot.
            WriteParam(writer, "OSVersionMin", Convert.ToString(Data.MinMajorVersion) + "." + Convert.ToString(Data.MinMinorVersion));
            WriteParam(writer, "OSVersionMax", Convert.ToString(Data.MaxMajorVersion) + "." + Convert.ToString(Data.MaxMinorVersion));
            WriteParam(writer, "BuildNumberMin", Convert.ToString(Data.MinBuild));
            WriteParam(writer, "BuildNumberMax", Convert.ToString(Data.MaxBuild));
            // Provider and name are joined with a space; reading splits them at the first space.
            WriteParam(writer, "AppName", Data.Provider.Value + " " + Data.AppName.Value);
            // The "translation" attribute marks the directory as a path to be translated at
            // install time.
            WriteParam(writer, "InstallDir", Data.InstallDir, "translation", "install");
            // The counts are written for the consumer of the document only; ReadSetupSection
            // ignores them.
            WriteParam(writer, "NumDirs", Convert.ToString(Data.Dirs.Count));
            WriteParam(writer, "NumFiles", Convert.ToString(Data.Files.Count));
            // Hives are written as NumRegKeys and individual values as NumRegVals.
            WriteParam(writer, "NumRegKeys", Convert.ToString(Data.RegHives.Count));
            WriteParam(writer, "NumRegVals", Convert.ToString(Data.RegKeys.Count));
            WriteParam(writer, "NumShortcuts", Convert.ToString(Data.Links.Count));

            writer.WriteEndElement();
        }

        private void SplitOSVersion(string version, out int major, out int minor)
        {
            // Splitting on "." gives one part per dot-separated number.
            string[] s = version.Split(new char[] { '.' });
            // For "5.2" this gives major 5 and minor 2; "5" or "5.2.1" throws.
            if (s.Length != 2) throw new FormatException("OSVersionString Format Error!");
            // Convert.ToInt32 throws FormatException when either part is not numeric.
            major = Convert.ToInt32(s[0]);
            minor = Convert.ToInt32(s[1]);
        }

        public void ReadSetupSection(XmlReader reader)
        {

            // The subtree reader limits the loop to the Install characteristic and its
            // descendants.
            XmlReader subtree = reader.ReadSubtree();
            // InstallDir is cleared first, so a document without that parm ends up with an empty
            // install directory.
            Data.InstallDir = "";
            while (subtree.Read())
            {
                // Node checks use the outer reader, which moves along with its subtree reader.
                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "parm"))
                {
                    string key = reader.GetAttribute("name");
                    string value = reader.GetAttribute("value");
                    // Names not listed here, such as InstallPhase and the Num* counts, are
                    // ignored.
                    switch (key)
                    {
                        case "OSVersionMin":
                            SplitOSVersion(value, out Data.MinMajorVersion, out Data.MinMinorVersion);
                            break;
                        case "OSVersionMax":
                            SplitOSVersion(value, out Data.MaxMajorVersion, out Data.MaxMinorVersion);
                            break;
                        case "BuildNumberMin":
                            Data.MinBuild = Convert.ToInt32(value);
                            break;
                        case "BuildNumberMax":
                            Data.MaxBuild = Convert.ToInt32(value);
                            break;
                        case "AppName":
                            // For "Acme My App" the space is at 4, giving provider "Acme" and name
                            // "My App"; with no space IndexOf gives -1, Math.Max turns it into 0
                            // so the provider is empty, and Substring(0) keeps the whole value as
                            // the name.
                            int space = value.IndexOf(' ');
                            Data.Provider.Value = value.Substring(0, Math.Max(space, 0));
                            Data.AppName.Value = value.Substring(space + 1);
                            break;
                        case "InstallDir":
                            Data.InstallDir = value;
                            break;
                    }

                }
            }
        }

        public void WriteFilesIconsSection(XmlWriter writer)
        {
            // Directory, file and shortcut entries all sit inside this one FileOperation
            // characteristic.
            writer.WriteStartElement("characteristic");
            writer.WriteAttributeString("type", "FileOperation");

            // Dirs
            for (int i = 0; i < Data.Dirs.Count; i++)
            {
                DirEntry d = Data.Dirs.Dir((short)i);
                // Installed paths are replaced by the %InstallDir% token; each directory element
                // stays open until its files have been written inside it.
                string dstr = Data.Strings.ParseString(d.Value).Replace(Data.InstallDir, "%InstallDir%");
                WriteElement(writer, "characteristic", new string[] { "type", "translation" }, new string[] { dstr, "install" }, false);

                // MkDir
                WriteElement(writer, "characteristic", new string[] { "type" }, new string[] { "MakeDir" }, true);

                // The inner loop scans all files for each directory, so a file is written under
                // the directory whose DirID it carries, and a file matching no directory is not
                // written.
                for (int j = 0; j < Data.Files.Count; j++)
                {
                    FileEntry f = Data.Files.File((short)j);

                    // Files
                    if (f.DirID == d.DirID)
                    {
                        WriteElement(writer, "characteristic", new string[] { "type", "translation" }, new string[] { f.Value, "install" }, false);

                        // Extract
                        WriteElement(writer, "characteristic", new string[] { "type" }, new string[] { "Extract" }, false);
                        // The Source value is the name returned by Tools.GetDosFilename for the
                        // file's value and number.
                        WriteParam(writer, "Source", Tools.GetDosFilename(f.Value, f.FileNumber));
                        // WarnIfSkip is read back as the NoSkip flag.
                        if (f.Type == FileEntry.FileEntryType.Normal) WriteParam(writer, "WarnIfSkip");
                        if (f.IsShared) WriteParam(writer, "Shared");
                        if (f.IsSelfRegister) WriteParam(writer, "SelfRegister");
                        writer.WriteEndElement(); // Extract
                        writer.WriteEndElement(); // File
                    }
                }

                // Closes the directory element that WriteElement left open.
                writer.WriteEndElement(); // Dirs
            }

            // Shortcuts
            if (Data.Links.Count > 0)
            {
                WriteElement(writer, "characteristic", new string[] { "type", "translation" }, new string[] { "%CE11%", "install" }, false);
                WriteElement(writer, "characteristic", new string[] { "type" }, new string[] { "MakeDir" }, true);
                for (int i = 0; i < Data.Links.Count; i++)
                {
                    LinkEntry l = Data.Links.Link((short)i);
                    // The link target is looked up by LinkTargetID as a file, and its directory
                    // gives the first half of the source path.
                    FileEntry f = Data.Files.ID(l.LinkTargetID);
                    DirEntry d = Data.Dirs.ID(f.DirID);
                    // Link
                    WriteElement(writer, "characteristic", new string[] { "type", "translation" }, new string[] { Data.Strings.ParseString(l.Value), "install" }, false);
                    WriteElement(writer, "characteristic", new string[] { "type" }, new string[] { "Shortcut" }, false);
                    // Argument {0} is not used by the format string, so only the directory and the
                    // file name appear in the source path.
                    string lsrc = (String.Format("{1}\\{2}", (int)l.LinkBaseDir, Data.Strings.ParseString(d.Value).Replace(Data.InstallDir, "%InstallDir%"), f.Value));

                    // The translation attribute lets the %InstallDir% token in the source path be
                    // resolved at install time.
                    WriteParam(writer, "Source", lsrc, "translation", "install");
                    writer.WriteEndElement(); // Shortcut
                    writer.WriteEndElement(); // Link
                }
                writer.WriteEndElement(); // Shortcuts
            }

            // Closes the FileOperation characteristic opened at the top.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Collects every parm under the current element in document order, so names[i] and
        /// values[i] always belong to the same parm.
        /// </summary>
        private void ReadParam(XmlReader reader, out string type, out string[] names, out string[] values)
        {
            List<string> nm = new List<string>();
            List<string> vl = new List<string>();
            XmlReader subtree = reader.ReadSubtree();
            type = "";
            while (subtree.Read())
            {
                // The last "type" attribute seen in the subtree wins, which is the innermost
                // element, such as "Extract" or "Shortcut".
                if (reader.GetAttribute("type") != null) type = reader.GetAttribute("type");
                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "parm"))
                {
                    // GetAttribute returns null for a missing attribute, so flag parms contribute
                    // null values.
                    nm.Add(reader.GetAttribute("name"));
                    vl.Add(reader.GetAttribute("value"));
                }
            }
            names = nm.ToArray();
            values = vl.ToArray();
        }

        private void ReadFileIconEntry(XmlReader reader, string dir)
        {

            // The subtree covers one directory element and everything nested in it.
            XmlReader subtree = reader.ReadSubtree();
            // Moves past the directory element so that only its children are handled as entries.
            subtree.Read(); // Read dir first

            while (subtree.Read())
            {
                // Entries are recognised by translation="install", which the writer puts on both
                // file and shortcut elements.
                if ((reader.NodeType == XmlNodeType.Element) && (reader.GetAttribute("translation") == "install"))
                {
                    // The entry's type attribute holds the destination file name or the link name.
                    string type = reader.GetAttribute("type");
                    string src = "";
                    uint flags = 0;
                    string[] _params;
                    string[] _values;
                    string inner_type;
                    // ReadParam consumes the whole entry subtree, so the outer loop continues
                    // after this entry.
                    ReadParam(reader, out inner_type, out _params, out _values);
                    for (int i = 0; i < _params.Length; i++)
                    {
                        string v = _values[i];
                        switch (_params[i])
                        {
                            case "Source":
                                src = v;
                                break;
                            case "WarnIfSkip":
                                // Flags are added together in the order their parms appear,
                                // mirroring how the writer emits them.
                                flags = flags + (uint)FileEntry.FileFlags.NoSkip;
                                break;
                            case "Shared":
                                flags = flags + (uint)FileEntry.FileFlags.Shared;
                                break;
                            case "SelfRegister":
                                flags = flags + (uint)FileEntry.FileFlags.SelfRegister;
                                break;
                        }
                    }
                    // The innermost type chooses the kind of entry; entries of any other type add
                    // nothing.
                    switch (inner_type)
                    {
                        case "Extract":
                            if (src != "")
                                Data.Files.AddFile(dir, ref type, src, flags);
                            break;
                        case "Shortcut":
                            // Search File
                            short fidx = Data.Files.File(src).FileID;
                            PPC30 b;
                            // The decode call also returns the base folder in b, which becomes the
                            // link's base directory.
                            string newName = DirEntry.DecodeDirectory(type, "!@#$", out b);

                            Data.Links.AddLink(b, LinkType.file, fidx, newName);
                            break;
                    }

                }
            }
        }

        private void ReadFileIconSection(XmlReader reader)
        {
            // The directory element's type attribute, still holding any %InstallDir% token,
            // becomes the directory of every file inside it.
            string dir = reader.GetAttribute("type");

            XmlReader subtree = reader.ReadSubtree();
            while (subtree.Read())
            {
                // Each node of the directory's subtree is handed on with the subtree reader, which
                // ReadFileIconEntry then narrows further.
                ReadFileIconEntry(subtree, dir);
            }
        }

        public void ReadFilesIconsSection(XmlReader reader)
        {

            XmlReader subtree = reader.ReadSubtree();
            while (subtree.Read())
            {
                // Only elements marked for install translation start a directory section; the
                // MakeDir elements between them are passed over.
                if ((reader.NodeType == XmlNodeType.Element) && (reader.GetAttribute("translation") == "install"))
                {
                    ReadFileIconSection(subtree);
                }
            }
        }

        public void WriteRegistrySection(XmlWriter writer)
        {
            // Each hive becomes a nested characteristic holding a parm for each of its values.
            writer.WriteStartElement("characteristic");
            writer.WriteAttributeString("type", "Registry");
            for (int i = 0; i < Data.RegHives.Count; i++)
            {
                RegHiveEntry e = this.Data.RegHives.RegHive((short)(i));
                // The hive root and the parsed subkey are joined by a backslash, so root HKCU with
                // subkey "Software\App" gives "HKCU\Software\App".
                string root = e.HiveRoot + "\\" + Data.Strings.ParseString(e.Value);
                WriteElement(writer, "characteristic", new string[] { "type" }, new string[] { root }, false);
                for (int j = 0; j < Data.RegKeys.Count; j++)
                {
                    RegKeyEntry k = this.Data.RegKeys.RegKey((short)j);
                    // Only the values of this hive.
                    if (k.HiveID != e.HiveID) continue;
                    switch (k.KeyDataType)
                    {
                        case (int)KeyDataType.REG_DWORD:
                            WriteParam(writer, k.KeyName, Convert.ToString(k.Value_DWORD), "datatype", "integer");
                            break;
                        case (int)KeyDataType._UNDEFINED:
                            // Only a string equal to "%installdir%", compared ignoring case, gets
                            // the install translation; longer strings containing the token are
                            // written plain.
                            if (k.Value_String.ToLower() == "%installdir%")
                                WriteParam(writer, k.KeyName, k.Value_String, "datatype", "string", "translation", "install");
                            else
                                WriteParam(writer, k.KeyName, k.Value_String, "datatype", "string");
                            break;
                        case (int)KeyDataType.REG_MULTI_SZ:
                            WriteParam(writer, k.KeyName, FileTools.MultiString2String(k.Value_Multi_String), "datatype", "multiplestring");
                            break;
                        case (int)KeyDataType.REG_BINARY:
                            // Binary data is written as Base64 text.
                            WriteParam(writer, k.KeyName, Convert.ToBase64String(k.Value_Binary), "datatype", "binary");
                            break;
                    }
                }
                writer.WriteEndElement();
            }
            // Closes the Registry characteristic after all its hives are closed.
            writer.WriteEndElement();

        }

        public void Write(XmlWriter writer)
        {
            // This root name is the one Read requires as the first node.
            writer.WriteStartElement("wap-provisioningdoc");
            WriteSetupSection(writer);
            WriteFilesIconsSection(writer);
            WriteRegistrySection(writer);
            writer.WriteEndElement();
        }

        public void Read(XmlTextReader reader)
        {
            // Reads the first node, which must be the root element for the check below to pass.
            reader.Read();
            // The root element must be the first node read, so an XML declaration before it causes
            // this to throw.
            if (reader.Name != "wap-provisioningdoc") throw new FormatException("Unrecognized tag in xml");
            while (reader.Read())
            {
                // Characteristics are matched by name; the type attribute then decides whether one
                // is read or passed over.
                if (reader.Name == "characteristic")
                {
                    string type = reader.GetAttribute("type");
                    // Registry characteristics are not read; only Install and FileOperation
                    // sections load data.
                    switch (type)
                    {
                        case "Install":
                            // The setup reader consumes the Install subtree, so the loop continues
                            // after that characteristic.
                            ReadSetupSection(reader);
                            break;
                        case "FileOperation":
                            ReadFilesIconsSection(reader);
                            break;


                    }

                }

            }
        }
    }
}
