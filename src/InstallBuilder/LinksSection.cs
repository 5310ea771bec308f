/*
 * Keeps the shortcut table, where each link records a target, a link type, a base directory value
 * and its name as string IDs from the shared string section. AddLink never looks for an existing
 * entry, so every call adds a new link with the next ID.
 */
namespace NorvaVia.InstallBuilder
{
	/// <summary>
	/// Summary description for LinksSection.
	/// </summary>
	internal class LinksSection : Section
	{
		public LinksSection(ProjectData pd)
		{
			Data = pd;
		}


        private ProjectData Data;


		public LinkEntry Link(short Item)
		{
			return (LinkEntry)Items[Item];
		}

		public LinkEntry ID(short Item)
		{
			for(int i=0;i<Count;i++)
			{
				LinkEntry l = Link((short)i);
				if (l.LinkID== Item)  
				{
					return l;
				}
			}
			return new LinkEntry();
		}

		public short MaxID
		{
			get 
			{
				// Starting at 0 makes the first LinkID 1.
				short max=0;
				for(int i=0;i<Items.Count;i++)
				{
					if (Link((short)i).LinkID > max)
					{
						max=Link((short)i).LinkID;
					}
				}
				return max;
			}
		}

		public short AddLink(PPC30 BaseDir, LinkType linktype, short target, string linkname)
		{
			short[] strings = Data.Strings.AddStrings(linkname);
			LinkEntry link = new LinkEntry((short)(MaxID+1),target, linktype, BaseDir, strings);
			Add(link);
			EntriesCount++;
			return link.LinkID;
		}
	}
}
