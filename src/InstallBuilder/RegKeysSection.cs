/*
 * Keeps the registry value table. AddRegKey resolves or creates the hive for the root and path,
 * then picks the RegKeyEntry constructor that matches the datatype code. It appends the entry with
 * the next key ID and never deduplicates values.
 */
using System;

namespace NorvaVia.InstallBuilder
{
	/// <summary>
	/// Summary description for RegKeysSection.
	/// </summary>
	internal class RegKeysSection : Section
	{
        private ProjectData Data;

		public RegKeysSection(ProjectData pd)
		{
			Data = pd;
		}


		public RegKeyEntry RegKey(short Item)
		{
			return (RegKeyEntry)Items[Item];
		}

		public RegKeyEntry ID(short Item)
		{
			for(int i=0;i<Count;i++)
			{
				RegKeyEntry r = RegKey((short)i);
				if (r.KeyID== Item)  
				{
					return r;
				}
			}
			return new RegKeyEntry();
		}

		public short MaxID
		{
			get 
			{
				short max=0;
				for(int i=0;i<Items.Count;i++)
				{
					if (RegKey((short)i).KeyID > max)
					{
						max=RegKey((short)i).KeyID;
					}
				}
				return max;
			}
		}


		public short AddRegKey(RegistryRoot root, string path, string key, int datatype, int value_dword, string value_string, string[] value_multi_string, byte[] value_binary)
		{
            // The hive is registered before the datatype is checked, so an unrecognized code still
            // leaves the hive entry in place.
            short hiveid = this.Data.RegHives.AddRegHive(root, path);
            // This runs for every datatype, so value_string must not be null even when a number, a
            // list or a binary value is stored.
            value_string = value_string.Replace(@"{app}", @"%InstallDir%");
            RegKeyEntry reg;
            switch (datatype)
            {
                // 65537 uses value_dword, 0 uses value_string, 65536 uses value_multi_string and 1
                // uses value_binary. The other value arguments are ignored.
                case 65537:
                    reg = new RegKeyEntry((short)(MaxID + 1), hiveid, key, value_dword);
                    break;
                case 0:
                    reg = new RegKeyEntry((short)(MaxID + 1), hiveid, key, value_string);
                    break;
                case 65536:
                    reg = new RegKeyEntry((short)(MaxID + 1), hiveid, key, value_multi_string);
                    break;
                case 1:
                    reg = new RegKeyEntry((short)(MaxID + 1), hiveid, key, value_binary);
                    break;
                default:
                    throw new System.FormatException("Unrecognized datatype in AddRegKey");
            }
			Add(reg);
			EntriesCount++;
			return reg.KeyID; 
		}

	}
}
