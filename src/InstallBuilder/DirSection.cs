/*
 * Keeps the install's directory table, where each directory path is stored as a zero-terminated
 * list of string IDs from the shared string section. AddDir reuses an entry whose rebuilt path
 * text matches; otherwise it appends one with the next ID.
 */
namespace NorvaVia.InstallBuilder
{
	/// <summary>
	/// Summary description for DIRSection.
	/// </summary>
	internal class DirSection : Section
	{
		private ProjectData Data;
		public DirSection(ProjectData pd)
		{
			Data=pd;
		}




		public DirEntry Dir(short Item)
		{
			return (DirEntry)Items[Item];
		}

		public DirEntry ID(short Item)
		{
			for(int i=0;i<Count;i++)
			{
				DirEntry d = Dir((short)i);
				if (d.DirID== Item)  
				{
					return d;
				}
			}
			// A miss yields a fresh empty entry, not null.
			return new DirEntry();
		}

		public short MaxID
		{
			get 
			{
				// Starting at 1 means the first directory gets ID 2, even when the table is empty.
				short max=1;
				for(int i=0;i<Items.Count;i++)
				{
					if (Dir((short)i).DirID > max)
					{
						max=Dir((short)i).DirID;
					}
				}
				return max;
			}
		}

		public short AddDir(string value)
		{
			string val = DirEntry.EncodeDirectory(value, Data.InstallDir);
			// first, we must add the strings
			short[] strings = Data.Strings.AddStrings(val);
			short[] entryStrings;

			// now for this entry
			for(int i=0;i<Count;i++)
			{
				entryStrings = Dir((short)i).Value;
				// Entries match when the paths rebuilt from their string IDs are equal, compared
				// case-sensitively.
				if (Data.Strings.ParseString(entryStrings) == Data.Strings.ParseString(strings))
				{
					return Dir((short)i).DirID;
				}
			}

			DirEntry dir = new DirEntry((short)(MaxID+1),strings);
			Add(dir);
			EntriesCount++;
			return dir.DirID;
		}

	}
}
