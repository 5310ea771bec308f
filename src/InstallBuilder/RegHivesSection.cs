/*
 * Keeps the registry hive table, pairing a root with a key path stored as zero-terminated string
 * IDs. AddRegHive returns an existing ID when both the root and the rebuilt path match; otherwise
 * it appends an entry with the next ID. The registry key section calls it to resolve the hive for
 * each value.
 */
namespace NorvaVia.InstallBuilder
{
	/// <summary>
	/// Summary description for RegHiveSection.
	/// </summary>
	internal class RegHivesSection : Section
	{
		private ProjectData Data;

		public RegHivesSection(ProjectData pd)
		{
			Data = pd;
		}



		public RegHiveEntry RegHive(short Item)
		{
			return (RegHiveEntry)Items[Item];
		}

		public RegHiveEntry ID(short Item)
		{
			for(int i=0;i<Count;i++)
			{
				RegHiveEntry r = RegHive((short)i);
				if (r.HiveID== Item)  
				{
					return r;
				}
			}
			return new RegHiveEntry();
		}

		public short MaxID
		{
			get 
			{
				short max=0;
				for(int i=0;i<Items.Count;i++)
				{
					if (RegHive((short)i).HiveID > max)
					{
						max=RegHive((short)i).HiveID;
					}
				}
				return max;
			}
		}

		public short AddRegHive(RegistryRoot root, string path)
		{
			// first, we must add the strings
			short[] strings = Data.Strings.AddStrings(path);
			short[] entryStrings;
			RegistryRoot entryRoot;

			// now for this entry
			for(int i=0;i<Items.Count;i++)
			{
				entryStrings = RegHive((short)i).Value;
				entryRoot=RegHive((short)i).HiveRoot;

				// The same path under a different root is a separate hive and gets its own ID. The
				// path comparison is case-sensitive.
				if (Data.Strings.ParseString(entryStrings) == Data.Strings.ParseString(strings))
				{
					if (entryRoot==root)
					{
						return RegHive((short)i).HiveID;
					}
				}
			}

			RegHiveEntry reg = new RegHiveEntry((short)(MaxID+1),root, strings);
			Add(reg);
			EntriesCount++;
			return reg.HiveID;
		}

	}
}
