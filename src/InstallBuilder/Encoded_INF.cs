using System;
using System.Collections;
using System.IO;

namespace NorvaVia.InstallBuilder 
{
    // Wrapper class for data, altough i usually dont like it
    //  it is more sense to have the actual reading function
    //  in the class itself.
    //
    // Please note that while the :Data: variable is public,
    //  the functions are not intended to alter this variable
    //  altough it is allowed.
    class Encoded_INF : InstallProject  {
        
        #region Constructors
        public Encoded_INF() : base() {
            Data = new ProjectData();
        }
        public Encoded_INF(ProjectData value) : base() {
            Data = value;
        }
        #endregion

        #region Read/Write Encoded_INF
        public void ReadStrings(BinaryReader reader) {
            reader.BaseStream.Position = Data.Strings.Offset;
            for (int i=0;i<Data.Strings.EntriesCount;i++) {
                StringEntry entry = new StringEntry();
                    entry.StringID          = FileTools.ReadInt16(reader);
                    entry.ValueLength       = FileTools.ReadInt16(reader);
                    entry.Value             = FileTools.ReadString(reader,
                        entry.ValueLength);
                Data.Strings.Add(entry);
            }
        }
        public void WriteStrings(BinaryWriter writer) {
            if (writer.BaseStream.Position != Data.Strings.Offset) 
                throw new FormatException(
                "Strings.Offset dont match Writer's position!");
            for (int i=0;i<Data.Strings.Count;i++) {
                StringEntry entry = Data.Strings.String((short)i);
                FileTools.WriteInt16(writer, entry.StringID);
                FileTools.WriteInt16(writer, entry.ValueLength);
                FileTools.WriteString(writer, entry.Value);
            }
        }

        public void ReadDirs(BinaryReader reader) {
            reader.BaseStream.Position = Data.Dirs.Offset;
            for (int i=0;i<Data.Dirs.EntriesCount;i++) {
                DirEntry entry = new DirEntry();
                    entry.DirID             = FileTools.ReadInt16(reader);
                    entry.ValueLength       = FileTools.ReadInt16(reader);
                    entry.Value             = new short[entry.ValueLength/2];
                    for (int z=0;z<entry.ValueLength/2;z++)
                        entry.Value[z] = FileTools.ReadInt16(reader);
                Data.Dirs.Add(entry);
            }
        }
        public void WriteDirs(BinaryWriter writer) {
            if (writer.BaseStream.Position != Data.Dirs.Offset) 
                throw new FormatException(
                "Dirs.Offset dont match Writer's position!");
            for (int i=0;i<Data.Dirs.Count;i++) {
                DirEntry entry = Data.Dirs.Dir((short)i);
                FileTools.WriteInt16(writer, entry.DirID);
                FileTools.WriteInt16(writer, entry.ValueLength);
                for (int z=0;z<entry.ValueLength/2;z++)
                    FileTools.WriteInt16(writer, entry.Value[z]);
            }
        }

        public void ReadFiles(BinaryReader reader) {
            reader.BaseStream.Position = Data.Files.Offset;
            for (int i=0;i<Data.Files.EntriesCount;i++) {
                FileEntry entry = new FileEntry();
                    entry.FileID   = FileTools.ReadInt16(reader);
                    entry.DirID    = FileTools.ReadInt16(reader);
                    entry.FileNumber    = FileTools.ReadInt16(reader);
                    entry.Flags    = FileTools.ReadUInt32(reader);
                    entry.ValueLength   = reader.ReadInt16();
                    entry.Value         = FileTools.ReadString(reader, entry.ValueLength);
                Data.Files.Add(entry);
            }
        }
        public void WriteFiles(BinaryWriter writer) {
            if (writer.BaseStream.Position != Data.Files.Offset) 
                throw new FormatException(
                "Files.Offset dont match Writer's position!");
            for (int i=0;i<Data.Files.Count;i++) {
                FileEntry entry = Data.Files.File((short)i);
                FileTools.WriteInt16(writer, entry.FileID);
                FileTools.WriteInt16(writer, entry.DirID);
                FileTools.WriteInt16(writer, entry.FileNumber);
                FileTools.WriteUInt32(writer, entry.Flags);
                FileTools.WriteInt16(writer, entry.ValueLength);
                FileTools.WriteString(writer, entry.Value);
            }
        }

        public void ReadRegHives(BinaryReader reader) {
            reader.BaseStream.Position = Data.RegHives.Offset;
            for (int i=0;i<Data.RegHives.EntriesCount;i++) {
                RegHiveEntry entry = new RegHiveEntry();
                    entry.HiveID       = FileTools.ReadInt16(reader);
                    entry.HiveRoot     = (RegistryRoot)FileTools.ReadInt16(reader);
                    entry.HiveUnknown  = FileTools.ReadInt16(reader);
                    entry.ValueLength  = FileTools.ReadInt16(reader);
                    entry.Value        = new short[entry.ValueLength/2];
                    for (int z=0;z<entry.ValueLength/2;z++)
                        entry.Value[z] = FileTools.ReadInt16(reader);
                Data.RegHives.Add(entry);
            }
        }
        public void WriteRegHives(BinaryWriter writer) {
            if (writer.BaseStream.Position != Data.RegHives.Offset) 
                throw new FormatException(
                "RegHives.Offset dont match Writer's position!");
            for (int i=0;i<Data.RegHives.Count;i++) {
                RegHiveEntry entry = Data.RegHives.RegHive((short)i);
                FileTools.WriteInt16(writer, entry.HiveID);
                FileTools.WriteInt16(writer, (short)entry.HiveRoot);
                FileTools.WriteInt16(writer, entry.HiveUnknown);
                FileTools.WriteInt16(writer, entry.ValueLength);
                for (int z=0;z<entry.ValueLength/2;z++)
                    FileTools.WriteInt16(writer, entry.Value[z]);
            }
        }

        public void ReadRegKeys(BinaryReader reader) {
            reader.BaseStream.Position = Data.RegKeys.Offset;
            for (int i=0;i<Data.RegKeys.EntriesCount;i++) {
                RegKeyEntry entry = new RegKeyEntry();
                    entry.KeyID        = FileTools.ReadInt16(reader);
                    entry.HiveID       = FileTools.ReadInt16(reader);
                    entry.KeyUnknown   = FileTools.ReadInt16(reader);
                    entry.KeyDataType  = FileTools.ReadInt32(reader);
                    entry.ValueLength  = FileTools.ReadInt16(reader);
                    entry.KeyName      = FileTools.ReadString(reader);
                    switch (entry.KeyDataType) {
                        case 0x00010001:    // REG_DWORD
                         entry.Value_DWORD = FileTools.ReadInt32(reader);
                         break;
                        case 0x00000000:    // REG_SZ                        
                         entry.Value_String = FileTools.ReadString(reader, 
                            entry.ValueLength-entry.KeyName.Length-1);
                         break;
                        case 0x00010000: {    // REG_MULTI_SZ
                            ArrayList myMultiString = new ArrayList();
                            string value = FileTools.ReadString(reader);
                            while (value != "") {
                                myMultiString.Add(value);
                                value = FileTools.ReadString(reader);
                            }
                            entry.Value_Multi_String 
                                = (string[])myMultiString.ToArray(typeof(string)); 
                        }
                        break;
                        case 0x00000001: // REG_BINARY
                         entry.Value_Binary =
                            FileTools.ReadBytes(reader,
                                entry.ValueLength-entry.KeyName.Length-1);
                         break;
                    }
                Data.RegKeys.Add(entry);
            }
        }
        public void WriteRegKeys(BinaryWriter writer) {
            if (writer.BaseStream.Position != Data.RegKeys.Offset) 
                throw new FormatException(
                "RegKeys.Offset dont match Writer's position!");
            for (int i=0;i<Data.RegKeys.Count;i++) {
                RegKeyEntry entry = Data.RegKeys.RegKey((short)i);
                FileTools.WriteInt16(writer, entry.KeyID);
                FileTools.WriteInt16(writer, entry.HiveID);
                FileTools.WriteInt16(writer, entry.KeyUnknown);
                FileTools.WriteInt32(writer, entry.KeyDataType);
                FileTools.WriteInt16(writer, entry.ValueLength);
                FileTools.WriteString(writer, entry.KeyName);
                switch (entry.KeyDataType) {
                    case 0x00010001:    // REG_DWORD
                     FileTools.WriteInt32(writer, entry.Value_DWORD);
                     break;
                    case 0x00000000:    // REG_SZ                        
                     FileTools.WriteString(writer, entry.Value_String);                     
                     break;
                    case 0x00010000: {    // REG_MULTI_SZ
                        for (int k=0;k<entry.Value_Multi_String.Length;k++)
                            FileTools.WriteString(writer, entry.Value_Multi_String[k]);
                        // The empty string that the reader stops on.
                        FileTools.WriteString(writer, "");
                    }
                    break;
                    case 0x00000001: // REG_BINARY
                        FileTools.WriteBytes(writer, entry.Value_Binary);
                        break;
                }  
            }
        }

        public void ReadLinks(BinaryReader reader) {
            reader.BaseStream.Position = Data.Links.Offset;
            for (int i=0;i<Data.Links.EntriesCount;i++) {
                LinkEntry entry = new LinkEntry();
                    entry.LinkID       = FileTools.ReadInt16(reader);
                    entry.LinkUnknown  = FileTools.ReadInt16(reader);
                    entry.LinkBaseDir  = (PPC30)FileTools.ReadInt16(reader);
                    entry.LinkTargetID = FileTools.ReadInt16(reader);
                    entry.LinkTargetType = (LinkType)FileTools.ReadInt16(reader);
                    entry.ValueLength  = FileTools.ReadInt16(reader);
                    entry.Value        = new short[entry.ValueLength/2];
                    for (int z=0;z<entry.ValueLength/2;z++)
                        entry.Value[z] = FileTools.ReadInt16(reader);
                Data.Links.Add(entry);
            }
        }
        public void WriteLinks(BinaryWriter writer) {
            if (writer.BaseStream.Position != Data.Links.Offset) 
                throw new FormatException(
                "Links.Offset dont match Writer's position!");
            for (int i=0;i<Data.Links.Count;i++) {
                LinkEntry entry = Data.Links.Link((short)i);
                FileTools.WriteInt16(writer, entry.LinkID);
                FileTools.WriteInt16(writer, entry.LinkUnknown);
                FileTools.WriteInt16(writer, (short)entry.LinkBaseDir);
                FileTools.WriteInt16(writer, entry.LinkTargetID);
                FileTools.WriteInt16(writer, (short)entry.LinkTargetType);
                FileTools.WriteInt16(writer, entry.ValueLength);
                for (int z=0;z<entry.ValueLength/2;z++)
                    FileTools.WriteInt16(writer, entry.Value[z]);
            }
        }    
    
        // Public Strings  
        public void ReadStringInfo(StringInfo s, BinaryReader reader) {
            reader.BaseStream.Position = s.Offset;
            s.Value = FileTools.ReadString(reader, s.ValueLength-1); 
        }       

        // Main Read Function
        public void Read(BinaryReader reader) {        
            // Read Header (0..100)
            Data.Signature          = FileTools.ReadString(reader, 4);        
            Data.Unknown_Offset_4   = FileTools.ReadInt32(reader); 
            Data.HeaderLength       = FileTools.ReadInt32(reader); 
            Data.Unknown_Offset_12  = FileTools.ReadInt32(reader); 
            Data.Unknown_Offset_16  = FileTools.ReadInt32(reader); 
            Data.TargetArchitecture = (Processor)FileTools.ReadInt32(reader); 
            Data.MinMajorVersion    = FileTools.ReadInt32(reader); 
            Data.MinMinorVersion    = FileTools.ReadInt32(reader); 
            Data.MaxMajorVersion    = FileTools.ReadInt32(reader); 
            Data.MaxMinorVersion    = FileTools.ReadInt32(reader); 
            Data.MinBuild           = FileTools.ReadInt32(reader);                 
            Data.MaxBuild           = FileTools.ReadInt32(reader);             
            Data.Strings.EntriesCount    = FileTools.ReadInt16(reader); 
            Data.Dirs.EntriesCount    = FileTools.ReadInt16(reader); 
            Data.Files.EntriesCount    = FileTools.ReadInt16(reader); 
            Data.RegHives.EntriesCount    = FileTools.ReadInt16(reader); 
            Data.RegKeys.EntriesCount    = FileTools.ReadInt16(reader); 
            Data.Links.EntriesCount    = FileTools.ReadInt16(reader); 
            Data.Strings.Offset    = FileTools.ReadInt32(reader); 
            Data.Dirs.Offset    = FileTools.ReadInt32(reader); 
            Data.Files.Offset    = FileTools.ReadInt32(reader); 
            Data.RegHives.Offset    = FileTools.ReadInt32(reader); 
            Data.RegKeys.Offset    = FileTools.ReadInt32(reader); 
            Data.Links.Offset    = FileTools.ReadInt32(reader); 
            Data.AppName.Offset     = FileTools.ReadInt16(reader); 
            Data.AppName.ValueLength      = FileTools.ReadInt16(reader); 
            Data.Provider.Offset        = FileTools.ReadInt16(reader); 
            Data.Provider.ValueLength         = FileTools.ReadInt16(reader); 
            Data.MultiString.Offset = FileTools.ReadInt16(reader); 
            Data.MultiString.ValueLength  = FileTools.ReadInt16(reader); 
            Data.Unknown_Offset_96  = FileTools.ReadInt16(reader); 
            Data.Unknown_Offset_98  = FileTools.ReadInt16(reader);         
            // Reserved fields in Header
            ReadStringInfo(Data.AppName, reader);
            ReadStringInfo(Data.Provider, reader);
            ReadStringInfo(Data.MultiString, reader);
            // Read each section (as defined by Header)
            ReadStrings(reader);
            ReadDirs(reader);
            ReadFiles(reader);
            ReadRegHives(reader);
            ReadRegKeys(reader);
            ReadLinks(reader);
        }
        // Main Write Function
        public void Write(BinaryWriter writer) {            
            // Write Header (0..100)
            FileTools.WriteString(writer, Data.Signature, 4);        
            FileTools.WriteInt32(writer, Data.Unknown_Offset_4); 
            FileTools.WriteInt32(writer, RecalculateOffset()); 
            FileTools.WriteInt32(writer, Data.Unknown_Offset_12); 
            FileTools.WriteInt32(writer, Data.Unknown_Offset_16); 
            FileTools.WriteInt32(writer, (int)Data.TargetArchitecture); 
            FileTools.WriteInt32(writer, Data.MinMajorVersion);
            FileTools.WriteInt32(writer, Data.MinMinorVersion);
            FileTools.WriteInt32(writer, Data.MaxMajorVersion);
            FileTools.WriteInt32(writer, Data.MaxMinorVersion);
            FileTools.WriteInt32(writer, Data.MinBuild);
            FileTools.WriteInt32(writer, Data.MaxBuild);
            FileTools.WriteInt16(writer, Data.Strings.EntriesCount); 
            FileTools.WriteInt16(writer, Data.Dirs.EntriesCount); 
            FileTools.WriteInt16(writer, Data.Files.EntriesCount); 
            FileTools.WriteInt16(writer, Data.RegHives.EntriesCount); 
            FileTools.WriteInt16(writer, Data.RegKeys.EntriesCount); 
            FileTools.WriteInt16(writer, Data.Links.EntriesCount); 
            FileTools.WriteInt32(writer, Data.Strings.Offset);  
            FileTools.WriteInt32(writer, Data.Dirs.Offset); 
            FileTools.WriteInt32(writer, Data.Files.Offset); 
            FileTools.WriteInt32(writer, Data.RegHives.Offset); 
            FileTools.WriteInt32(writer, Data.RegKeys.Offset); 
            FileTools.WriteInt32(writer, Data.Links.Offset); 
            FileTools.WriteInt16(writer, Data.AppName.Offset); 
            FileTools.WriteInt16(writer, Data.AppName.ValueLength); 
            FileTools.WriteInt16(writer, Data.Provider.Offset);
            FileTools.WriteInt16(writer, Data.Provider.ValueLength);
            FileTools.WriteInt16(writer, Data.MultiString.Offset);
            FileTools.WriteInt16(writer, Data.MultiString.ValueLength);
            FileTools.WriteInt16(writer, Data.Unknown_Offset_96);
            FileTools.WriteInt16(writer, Data.Unknown_Offset_98);
            // Ensuring no corruption (Position = 100)
#if DEBUG
            if (writer.BaseStream.Position != 100)
                throw new FormatException(
                "Something goes wrong, Position != 100!");
#endif        
            // Write AppName Provider MultiString             
            FileTools.WriteString(writer, Data.AppName.Value);
            FileTools.WriteString(writer, Data.Provider.Value);
            FileTools.WriteString(writer, Data.MultiString.Value);
            // Write each section (as defined by Header)
            WriteStrings(writer);
            WriteDirs(writer);
            WriteFiles(writer);
            WriteRegHives(writer);
            WriteRegKeys(writer);
            WriteLinks(writer);
        }
        #endregion
    }
}
