/*
 * Writes a readable dump of a project's data to the debug output in four sections: directories,
 * files, registry keys and links. Each section walks its collection by index and follows the ID
 * fields into the other collections, so a file shows its directory, a key shows its hive, and a
 * link shows its target file and that file's directory. Encoded values are turned into text with
 * Data.Strings.ParseString, and paths are then expanded against Data.InstallDir.
 */
using System;
using System.Diagnostics;

namespace NorvaVia.InstallBuilder {
    class Describe_INF : InstallProject  {
        #region Constructors
        public Describe_INF() : base() {
            Data = new ProjectData();
        }
        public Describe_INF(ProjectData value) : base() {
            Data = value;
        }
        #endregion

        #region Debug function
        public override void DebugClass() {
            Debug.WriteLine("");
            Debug.WriteLine("-----  Debugging   -----");
            Debug.WriteLine("");            
            Debug.WriteLine("-----  Dir Section -----");
            Debug.WriteLine(String.Format("InstallDir = {0}", Data.InstallDir));
            for (int i=0;i<Data.Dirs.Count;i++) {
                // The collection accessors take a short index, so the int loop counter is cast.
                DirEntry dir = Data.Dirs.Dir((short)i);
                String target = Data.Strings.ParseString(dir.Value);
                Debug.WriteLine(String.Format("{0} = {1}", 
                    dir.DirID, DirEntry.DecodeDirectory(target, Data.InstallDir)));
            }
            
            Debug.WriteLine("");
            Debug.WriteLine("----- File Section -----");
            for (int i=0;i<Data.Files.Count;i++) {
                FileEntry file = Data.Files.File((short)i);
                // The file's DirID is matched by ID rather than by position to find the directory
                // it installs into.
                DirEntry dir = Data.Dirs.ID(file.DirID);
                String target = Data.Strings.ParseString(dir.Value);
                String filename = file.Value;
                Debug.Write(String.Format("{0} --> {1} ({2}) ", filename,
                    DirEntry.DecodeDirectory(target, Data.InstallDir), file.Type));
                // One letter is appended for each flag that is set: A for self-registering and S
                // for shared, so a file with both shows "AS".
                if (file.IsSelfRegister) Debug.Write('A');
                if (file.IsShared) Debug.Write('S');
                Debug.WriteLine("");
            }
            Debug.WriteLine("");
            Debug.WriteLine("--- Registry Section ---");
            for (int i=0;i<Data.RegKeys.Count;i++) {
                RegKeyEntry key = Data.RegKeys.RegKey((short)i);
                RegHiveEntry hive = Data.RegHives.ID(key.HiveID);
                String rootkey = Convert.ToString(hive.HiveRoot);
                String baselocation = Data.Strings.ParseString(hive.Value);
                String destination = key.KeyName;
                String content = key.DebugValue;
                // The int type is cast to RegistryDataType so that the enum name is printed; a
                // value with no matching name prints as its number.
                String datatype = Convert.ToString((RegistryDataType)key.KeyDataType);
                Debug.WriteLine(String.Format("{0},{1},{2} = '{3}'({4})", 
                    rootkey, baselocation, destination, content, datatype));
            }
            Debug.WriteLine("");
            Debug.WriteLine("----- Link Section -----");
            for (int i=0;i<Data.Links.Count;i++) {
                LinkEntry link = Data.Links.Link((short)i);
                FileEntry target = Data.Files.ID(link.LinkTargetID);                
                DirEntry  targetDir = Data.Dirs.ID(target.DirID);
                String baseLocation = Convert.ToString((PPC30)link.LinkBaseDir);                
                String filename = Data.Strings.ParseString(link.Value);
                // The directory text and the file name are joined with a backslash before
                // decoding, so the whole path is expanded against InstallDir.
                String targetPath = Data.Strings.ParseString(targetDir.Value) + "\\" + target.Value;
                String targetType = Convert.ToString((LinkType)link.LinkTargetType);
                Debug.WriteLine(String.Format("{0},{1} = '{2}'({3})", 
                    baseLocation, filename, DirEntry.DecodeDirectory(targetPath, Data.InstallDir),
                    targetType));
            }
            Debug.WriteLine("");
            Debug.WriteLine("-----   End Debug  -----");
        }
        #endregion
    }
}
