// Replacement for System.IO.Tools.SerializeHelper of the shell library DirectoryInfoEx: the members called.
using System.Xml.Serialization;

namespace System.IO.Tools
{
    public static class SerializeHelper
    {
        /// <summary>Writes value as XML to path, creating its folder.</summary>
        public static void Write<T>(T value, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter writer = new StreamWriter(path))
                new XmlSerializer(typeof(T)).Serialize(writer, value);
        }

        /// <summary>Reads the XML at path into value; a missing file leaves value as it is.</summary>
        public static void Read<T>(string path, ref T value)
        {
            if (!File.Exists(path)) return;
            using (StreamReader reader = new StreamReader(path))
                value = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
