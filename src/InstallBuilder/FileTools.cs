/*
 * Static helpers that convert between hex text, separated lists and arrays, and that read and
 * write strings and integers through BinaryReader and BinaryWriter. Strings come in two layouts:
 * fixed-length fields padded with NULs, and runs ending in a NUL. Integers use the little-endian
 * encoding of those classes.
 */
using System;
using System.IO;
using System.Text;
namespace NorvaVia.InstallBuilder
{
	/// <summary>
	/// Summary description for FileTools.
	/// </summary>
	internal class FileTools
	{
		static public byte[] String2ByteArray(string value)
		{
			// Each pair of hex digits becomes one byte, so "0AFF" gives {0x0A, 0xFF}. An odd
			// trailing character is ignored.
			byte[] theval=new byte[value.Length /2];
			for(int i=0;i<theval.Length ;i++)
			{
				theval[i]=Convert.ToByte(value.Substring(i * 2, 2), 16);
			}
			return theval;
		}

		static public string Int16Array2String(short [] value)
		{
			string theval="";
			for (int i=0; i<value.Length; i++)  
			{
				// Values are joined with backslashes, so {2, 3, 0} gives "2\3\0". The leading
				// backslash is cut off below.
				theval=theval+ "\\" + Convert.ToString(value[i]);
			}
			if (theval!="")    return theval.Substring(1); else return "";
        	}

		static public string ByteArray2String(byte[] value)
		{
			string theval="";
			for (int i=0; i<value.Length; i++)  
			{
				// Values under 16 get a leading zero, so every byte takes two uppercase digits:
				// {0x0A, 0xFF} gives "0AFF".
				if (value[i]<16) 
					theval=theval+ "0" + Convert.ToString(value[i], 16).ToUpper();
				else
					theval+= Convert.ToString(value[i], 16).ToUpper();
			}

			if (theval!="")    return theval.Substring(0); else return "";
		}

		static public string ByteArray2String(byte[] value, char seperator)
		{
			string theval="";
			for (int i=0; i<value.Length; i++)  
			{
				// With ',' as separator, {0x0A, 0xFF} gives "0A,FF". Every byte is prefixed with
				// the separator, and the first one is dropped at the end.
				if (value[i]<16) 
					theval=theval+ seperator + "0" + Convert.ToString(value[i], 16).ToUpper();
				else
					theval=theval+ seperator + Convert.ToString(value[i], 16).ToUpper();
			}

			if (theval!="")    return theval.Substring(1); else return "";
		}
		static public string MultiString2String(string[] value)
		{
			string theval="";
			foreach (string s in value)
				theval = theval + s + "ï€€";
            
			return theval;
		}

		static public string[] String2MultiString(string value)
		{
			// Splits on commas, the layout that StringArray2String produces, not the terminated
			// form of MultiString2String.
			return value.Split(new char[]{','});
		}

		static public string StringArray2String(string[] value)
		{
			string theval="";
			for (int i=0; i<value.Length; i++)  
			{
				theval=theval+ ',' + value[i];
			}
			if (theval!="")    return theval.Substring(1); else return "";
		}





		static public string ReadString(BinaryReader reader,int length)
		{
			if (length<=0) return "";
			char[] charray = new char[length];
			// Counts are in characters decoded by the reader's encoding, not bytes. A short read
			// returns an empty string.
			int read = reader.Read(charray, 0, length);
			if (read == length)
			{
				StringBuilder sb = new StringBuilder();
                                

				sb.Append(charray);
				// Every NUL is removed, not just the trailing ones, which strips the padding
				// written by the fixed-length WriteString.
				return sb.ToString().Replace("\0", "");
			} 
			return "";
		}

		static public string ReadString(BinaryReader reader)
		{

			string sb = "";
			// Reads until a NUL character. If the stream ends first, ReadChar throws.
			char c=reader.ReadChar();
			while (c!=0)
			{
				sb=sb+c;
				c=reader.ReadChar();
			}
			return sb.ToString();
		}

		static public byte [] ReadBytes(BinaryReader reader, int Length)
		{
			return reader.ReadBytes(Length);
		}

		static public int ReadInt32(BinaryReader reader)
		{
			return reader.ReadInt32();
		}

		static public uint ReadUInt32(BinaryReader reader)
		{
			return reader.ReadUInt32();
		}

		static public short ReadInt16(BinaryReader reader)
		{
			return reader.ReadInt16();
		}

		/// <summary>
		/// Writes the first Length characters with no terminator; a shorter value, an empty one
		/// included, is padded with NULs to Length.
		/// </summary>
		static public void WriteString(BinaryWriter writer,string value,int Length)
		{
			string str = value.PadRight(Length, '\0').Substring(0 ,Length);
			for(int i=0;i<str.Length;i++)
			{
				writer.Write(str[i]);
			}
		}
		
		/// <summary>
		/// Appends the NUL terminator that the reading overload stops on; an empty string writes
		/// the terminator alone.
		/// </summary>
		static public void WriteString(BinaryWriter writer,string value)
		{
			WriteString(writer,value+"\0",value.Length+1);
		}

		static public void WriteInt16(BinaryWriter writer,short value)
		{
			writer.Write(value);
		}


		static public void WriteInt32(BinaryWriter writer,int value)
		{
			writer.Write(value);
		}

		static public void WriteUInt32(BinaryWriter writer,uint value)
		{
			writer.Write(value);
		}



		static public void WriteBytes(BinaryWriter writer, byte[] value)
		{
			writer.Write(value);
		}


	}
}
