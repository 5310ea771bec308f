/*
 * Turns text settings into the installer's enum values and flag numbers, offers path, file-name
 * and colour helpers, and holds the in-memory model of an install file. ProjectData keeps the
 * header fields and six sections, each built with a reference back to the same ProjectData.
 * InstallProject wraps one ProjectData, dumps it to debug output, and lays out the byte offset of
 * each block before writing. Offsets must be recalculated after content changes, since each block
 * starts where the one before it ends.
 */
using System;
using System.Windows.Forms;
using System.IO; 
using System.Reflection;
using System.Drawing;

namespace NorvaVia.InstallBuilder
{
	public class Tools
	{
		/// <summary>
		/// Matching ignores case; any unrecognised text, including an empty string, falls back to
		/// EncodedXml.
		/// </summary>
		public static SetupFileType Str2SetupFileType(string value) 
		{
			switch (value.ToLower())
			{
				case "encodedxml"       : return SetupFileType.EncodedXml;
				case "encoded"          : return SetupFileType.Encoded;
				case "xml"              : return SetupFileType.Xml;
				default                 : return SetupFileType.EncodedXml;
			}
		}

		/// <summary>
		/// Matching ignores case; unrecognised names give Processor.Unknown, and some names share a
		/// value, as intel_586 and intel_pentium both do.
		/// </summary>
		public static Processor Str2ProcessorType(string value) 
		{
			//ref: http://msdn.microsoft.com/library/en-us/psdlg/html/pwM_reqs_capl.htm

			switch (value.ToLower())
			{
				case "unknown"            : return Processor.Unknown;
				case "strongarm"          : return Processor.StrongArm;
				case "emulator"           : return Processor.Emulator;
				case "intel_386"          : return Processor.Intel_386;
				case "intel_486"          : return Processor.Intel_486;
				case "intel_586"          : return Processor.Intel_586;	
				case "intel_pentium"      : return Processor.Intel_586;
				case "intel_686"          : return Processor.Emulator;
				case "hitachi_sh3"        : return Processor.Hitachi_SH3;
				case "hitachi_sh4"        : return Processor.Hitachi_SH4;
				case "mips_r2000"         : return Processor.MIPS_R2000;
				case "mips_r3000"         : return Processor.MIPS_R3000;
				case "mips_r4000"         : return Processor.MIPS_R4000;
				case "arm_720"            : return Processor.ARM_720;
				case "arm_820"            : return Processor.ARM_820;
				case "arm_920"            : return Processor.ARM_920;
				case "arm_7tdmi"          : return Processor.ARM_7TDMI;
				case "hitachi_sh3e"       : return Processor.Hitachi_SH3E;
				case "alpha_21064"        : return Processor.Alpha_21064;
				default                   : return Processor.Unknown; 
			}
		}

		/// <summary>
		/// The root abbreviation is compared in upper case, so "hklm" works too; anything
		/// unrecognised selects HKCU.
		/// </summary>
		public static RegistryRoot Str2RegistryRoot(string value) 
		{
			switch (value.ToUpper())
			{
				case "HKCR"            : return RegistryRoot.HKCR;
				case "HKCU"            : return RegistryRoot.HKCU;
				case "HKLM"            : return RegistryRoot.HKLM;
				case "HKU"             : return RegistryRoot.HKU;
				default                : return RegistryRoot.HKCU;
			}
		}

		/// <summary>
		/// Unlike the other converters there is no fallback: unknown text throws FormatException,
		/// and MULTI_SZ and MULTIPLESTRING are aliases for the same value.
		/// </summary>
		public static int Str2KeyDataType(string value)
		{
            switch (value.ToUpper())
			{
				case "DWORD"           : return  0x10001;
				case "STRING"          : return  0x0000;
				case "MULTI_SZ"        : return  0x10000;
				case "MULTIPLESTRING"  : return  0x10000;
				case "BINARY"          : return  0x0001;
				default : throw new FormatException(value + " is not a valid data type. (dword, string, multiplestring and binary)");
			}
		}

		// 2 Convertor Function 
		public static string GetDosFilename(string filename, short FileNumber) 
		{
			// The name must contain a dot, or IndexOf returns -1 and Substring throws; the stem
			// ends at the first dot, so "a.b.txt" gives "a".
			string newfilename = filename.Substring(0, filename.IndexOf(".")); 
			if (newfilename.Length > 6)
			{
				newfilename = newfilename.Substring(0, 6);
			}
			// The string stem is right-aligned in six places and the padding spaces become zeros,
			// while the number gets three digits: ("setup.exe", 3) gives "0setup~1.003". Numbers
			// above 999 are not cut and give four or more digits.
			return String.Format("{0,6:000000}~1.{1,3:000}", newfilename, FileNumber).Replace(" ", "0");
		}

		public static string ExtractFileName(string filepath)
		{
			// Only backslashes count as separators: @"C:\a\b.txt" gives "b.txt", text with no
			// backslash is returned whole, and a trailing backslash gives "".
			int j = filepath.LastIndexOf(@"\");
			if (j == -1 || j == filepath.Length)
			{
				return filepath;
			}
			return filepath.Substring(j+1);
		}

		public static string ExtractFilePath(string filepath)
		{
			// Matches ExtractFileName: @"C:\a\b.txt" gives @"C:\a", and text with no backslash
			// gives "".
			int j = filepath.LastIndexOf(@"\");
			if (j == -1 || j == filepath.Length)
			{
				return "";
			}
			return filepath.Substring(0,j);
		}

		public static string Appendslash(string filepath)
		{
			// An empty path stays empty rather than becoming a lone backslash, so a result of ""
			// still means no path; "C:\a" becomes @"C:\a\".
			if (filepath == "") return "";
			if (filepath[filepath.Length -1] == '\\') return filepath;
			return filepath + '\\';
		}

		// find the current path of NorvaVia
		public static string AppPath
		{
			get
			{
				// CodeBase is a file URI, so the directory taken from it keeps a leading file:\
				// prefix, which is removed here to leave a plain directory.
				string s = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
				s = s.Replace(@"file:\","");
				return Appendslash(s);
			}
		}

		public static Color Binary2Color(byte[] value)
		{
			// Only the four-byte form written by Color2Binary is accepted; any other length or a
			// non-zero fourth byte yields black.
			if (value.Length == 4 && value[3] == 0) //Just confirm 4 byte.
			{
				int R = value[0];
				int G = value[1];
				int B = value[2];
				return Color.FromArgb(R,G,B);
			} 
			else return Color.Black;
		}

		public static byte[] Color2Binary(Color value)
		{
			// The alpha channel is dropped and a zero pad byte is added, so Color.Red becomes
			// {255, 0, 0, 0} and reads back through Binary2Color.
			return new byte[] {value.R, value.G, value.B, 0 }; 
		}

		public static void Test()
		{			
			BinaryReader objBr; 			
			// Reads one fixed encoded install file, interprets its raw data through Describe_INF
			// and dumps the result to debug output.
			objBr = new BinaryReader(new FileStream(@"C:\PPC\NightLake VGA\KMIPAQ~1.000", System.IO.FileMode.Open));				
			Encoded_INF inf = new Encoded_INF();
			inf.Read(objBr);			
			Describe_INF describe = new Describe_INF(inf.Data);
			describe.DebugClass();
			objBr.Close();			
		}
    }




	internal class ProjectData
	{
		/// <summary>
		/// These defaults describe an empty project; HeaderLength has no default.
		/// </summary>
		public string Signature = "MSCE";
		public int Unknown_Offset_4 = 0; //mostly = version, but its not
		public int HeaderLength;  //At 8
		public int Unknown_Offset_12 = 0;
		public int Unknown_Offset_16 = 1;
		public Processor TargetArchitecture = Processor.Unknown;
		public int MinMajorVersion = 0;
		public int MinMinorVersion = 0;
		public int MaxMajorVersion = 0;
		public int MaxMinorVersion = 0;
		public int MinBuild = 0;
		public int MaxBuild = 0;
		public StringInfo AppName = new StringInfo();
		public StringInfo Provider = new StringInfo();
		public StringInfo MultiString = new StringInfo();
		public short Unknown_Offset_96 = 0;
		public short Unknown_Offset_98 = 0;
		public StringSection Strings;
		public DirSection Dirs;
		public FileSection Files;
		public RegHivesSection RegHives;
		public RegKeysSection RegKeys;
		public LinksSection Links;
		public string Description = "";
		public ProjectData() 
		{
			// Each section gets this project so it can reach shared data, such as the string
			// table.
			Strings = new StringSection(this);
			Dirs = new DirSection(this);
			Files = new FileSection(this);
			RegHives = new RegHivesSection(this);
			RegKeys = new RegKeysSection(this);
			Links = new LinksSection(this);
		}
		public string InstallDir 
		{
			get
			{
				// The install directory is kept as string entry ID 1; without that entry it reads
				// as "".
				if (Strings.ID(1) != null) return Strings.ID(1).Value; else return "";
			}
			set
			{
                // The value is encoded with a default built from %CE1%\ and the application name,
                // any trailing backslash is removed, and the result is encoded again before
                // storage, so AppName should be set first.
                string dir = DirEntry.EncodeDirectory(value, @"%CE1%\" + AppName.Value);
                if (dir.EndsWith(@"\")) dir = dir.Substring(0, dir.Length - 1);
                dir = DirEntry.EncodeDirectory(dir);

				if (Strings.ID(1) != null) 
				{
					Strings.ID(1).Value = dir; 
				}
				else
				{
					// A missing ID 1 entry is added and EntriesCount raised with it, while an
					// existing entry is changed in place and the count stays.
					Strings.Add(new StringEntry(1, dir));
					Strings.EntriesCount ++;
				}
			}
		}
	}





	internal class InstallProject
	{
		public ProjectData Data; 
		public string ProductName
		{
			get {return Data.AppName.Value;}
		}
		public string Description
		{	
			get {return Data.Description;}
		}
		public InstallProject() 
		{
			Data = new ProjectData();
		}
		public InstallProject(ProjectData value) 
		{
			Data = value;
		}
		public string Byte2String(Byte[] input)
		{
			string s="";
			// Decimal values are joined with no separator, so {1, 23} and {12, 3} both give "123";
			// an empty array gives "".
			for (int i =0; i<input.Length; i++)
			{
				s += Convert.ToString(input[i]);
			}
			return s;
		}
		/// <summary>
		/// Prints the header fields in declaration order, then asks each string block and section
		/// to print itself under its own label.
		/// </summary>
		public virtual void DebugClass()
		{
			System.Diagnostics.Debug.WriteLine("Signature     = " + Data.Signature);
			System.Diagnostics.Debug.WriteLine("Unknown(0)    = " + Data.Unknown_Offset_4.ToString());
			System.Diagnostics.Debug.WriteLine("Header Length = " + Data.HeaderLength.ToString());
			System.Diagnostics.Debug.WriteLine("Unknown(0)    = " + Data.Unknown_Offset_12.ToString());
			System.Diagnostics.Debug.WriteLine("Unknown(1)    = " + Data.Unknown_Offset_16.ToString());
			System.Diagnostics.Debug.WriteLine("Architecture  = " + Data.TargetArchitecture);
			System.Diagnostics.Debug.WriteLine("MinVersion    = " + Data.MinMajorVersion.ToString() + "." + Data.MinMinorVersion.ToString());
			System.Diagnostics.Debug.WriteLine("MaxVersion    = " + Data.MaxMajorVersion.ToString() + "." + Data.MaxMinorVersion.ToString());
			System.Diagnostics.Debug.WriteLine("MinBuild      = " + Data.MinBuild.ToString());
			System.Diagnostics.Debug.WriteLine("MaxBuild      = " + Data.MaxBuild.ToString());
			System.Diagnostics.Debug.WriteLine("Unknown(0)    = " + Data.Unknown_Offset_96.ToString());
			System.Diagnostics.Debug.WriteLine("Unknown(0)    = " + Data.Unknown_Offset_98.ToString());
			Data.AppName.DebugClass("AppName");
			Data.Provider.DebugClass("Provider");
			Data.MultiString.DebugClass("MultiString");
			Data.Strings.DebugClass("Strings");
			Data.Dirs.DebugClass("Dirs");
			Data.Files.DebugClass("Files");
			Data.RegHives.DebugClass("RegHives");
			Data.RegKeys.DebugClass("RegKeys");
			Data.Links.DebugClass("Links");
			System.Diagnostics.Debug.Flush();
		}
		public int RecalculateOffset()
		{	
			//Calculate offset to write
			Data.AppName.Offset = 100; //Hardcoded, Startpoint always offset 100
			// The order matters, because each block starts right after the previous one's
			// MinLength: if AppName needs 10 bytes, Provider starts at 110.
			Data.Provider.Offset = (short)(Data.AppName.Offset + Data.AppName.MinLength());
			Data.MultiString.Offset = (short)(Data.Provider.Offset + Data.Provider.MinLength());
			Data.Strings.Offset = (short)(Data.MultiString.Offset + Data.MultiString.MinLength());
			Data.Dirs.Offset = (short)(Data.Strings.Offset + Data.Strings.MinLength());
			Data.Files.Offset = (short)(Data.Dirs.Offset + Data.Dirs.MinLength());
			Data.RegHives.Offset = (short)(Data.Files.Offset + Data.Files.MinLength());
			Data.RegKeys.Offset = (short)(Data.RegHives.Offset + Data.RegHives.MinLength());
			Data.Links.Offset = (short)(Data.RegKeys.Offset + Data.RegKeys.MinLength());
			// The return value is the total length; the short casts keep only 16 bits, so any
			// total above 32767 turns negative.
			return (short)(Data.Links.Offset + Data.Links.MinLength());
		}
	}

}
