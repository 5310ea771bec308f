/*
 * Keeps the shared string table that the directory, link and hive entries index into. Paths are
 * split at backslashes into segments, each stored once under its own ID, and ParseString rebuilds
 * a path from a zero-terminated ID list.
 */
using System;

namespace NorvaVia.InstallBuilder
{
	/// <summary>
	/// Summary description for StringSection.
	/// </summary>
	internal class StringSection : Section
	{
		private ProjectData Data;
		public StringSection(ProjectData pd)
		{
			Data = pd;
		}

		public StringEntry String(short Item)
		{
			return (StringEntry)Items[Item];
		}

		public StringEntry ID(short Item)
		{
			for(int i=0;i<Items.Count;i++)
			{
				if (((StringEntry)Items[i]).StringID == Item) return (StringEntry)Items[i];
			}
			// Unlike the other sections' ID lookups, a miss here returns null.
			return null;
		}

		public short MaxID
		{
			get 
			{
				// Starting at 1 reserves ID 1: stored strings get IDs from 2 up, and 1 is handed
				// out only for the %CE0% segment.
				short max=1;
				for(int i=0;i<Items.Count;i++)
				{
					if (String((short)i).StringID > max)
					{
						max=String((short)i).StringID;
					}
				}
				return max;
			}
		}

		public string KeyString(short item)
		{
			if (item==0) return "";
			StringEntry se = this.ID(item);
			if (se!=null)
			{
				return se.Value;
			}
			else
			{
				return "";
			}
		}

		public string ParseString(short[] value)
		{
			string theval="";
			for (int i=0; i<value.Length; i++)  
			{
				// Zero IDs are skipped and the rest are joined by backslashes, so [2, 3, 0] with
				// strings "a" and "b" gives "a\b".
				if (value[i]!=0)
				theval=theval+ "\\" + KeyString(value[i]);
			}
			if (theval!="")    return theval.Substring(1); else return "";
		}


		public short AddString(string value)
		{
			string val = DirEntry.EncodeDirectory(value, Data.InstallDir);

			for(int i=0;i<Items.Count;i++)
			{
				if (String((short)i).Value == val)
				{
					return String((short)i).StringID;
				}
			}
			// This check runs after the search and tests the unencoded argument.
			if (value == "%CE0%") return 0x1;
			StringEntry str = new StringEntry((short)(MaxID+1), val);
			Add(str);
			EntriesCount++;
			// The new ID is the old maximum plus one, so MaxID now returns it.
			return this.MaxID;
		}

		public short[] AddStrings(string value)
		{
			System.Collections.ArrayList values = new System.Collections.ArrayList();
			// Blank segments are dropped, so "A\\B" gives two IDs. A 0 is always appended, so an
			// empty path yields [0].
			foreach (string str in value.Split('\\'))
				if (str.Trim() != "")
					values.Add(this.AddString(str));
			values.Add((short)0);

			return (short[])values.ToArray(typeof(short));
		}

	}
}
