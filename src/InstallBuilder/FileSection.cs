/*
 * Keeps the file table, where each entry ties a file name to a directory ID from the directory
 * section and carries a running file number. AddFile first registers the directory, then appends
 * the entry and rewrites the caller's file name. Lookups search by ID, by install-relative path or
 * by source path, and the path and source searches return null on a miss.
 */
using System;

namespace NorvaVia.InstallBuilder
{
	/// <summary>
	/// Summary description for FileSection.
	/// </summary>
	internal class FileSection : Section
	{
		private ProjectData Data;
		public FileSection (ProjectData pd)
		{
			Data=pd;
		}

		public FileEntry File(short Item)
		{
			return (FileEntry)Items[Item];
		}

		public FileEntry ID(short Item)
		{
			for(int i=0;i<Count;i++)
			{
				FileEntry f = File((short)i);
				if (f.FileID== Item)  
				{
					return f;
				}
			}
			return new FileEntry();
		}


		public FileEntry File(string filename)
		{
			filename = DirEntry.EncodeDirectory(filename, Data.InstallDir);

			for(short i=0;i<this.Items.Count;i++)
			{
				// to get each files name (dir+filename) we must do more work
				FileEntry fe = this.File(i);
				DirEntry de = Data.Dirs.ID(fe.DirID);
				// The full name is the directory's path rebuilt from its string IDs, then a
				// backslash, then the bare file name.
				string testfilename = Data.Strings.ParseString(de.Value)+"\\"+fe.Value;

				// The install directory is swapped for the %CE0% token so the candidate has the
				// same form as the encoded argument, and the comparison below ignores case.
				if (Data.InstallDir != "") testfilename = testfilename.Replace(Data.InstallDir, "%CE0%");

				// if its a match, return
				if (testfilename.ToLower() == filename.ToLower())
						return this.File(i);
					
			}

			return null;
		}

		public FileEntry Source(string sourcename)
		{
			for(short i=0;i<this.Items.Count;i++)
			{
				// The source path is matched without regard to case, and the first match wins.
				if (File(i).SourcePath.ToLower() == sourcename.ToLower()) return File(i);
			}

			return null;
		}

		public short MaxID
		{
			get 
			{
				// Starting at 0 makes the first FileID 1. MaxID+1 is cast to short, so past 32767
				// it wraps to -32768.
				short max=0;
				for(int i=0;i<Items.Count;i++)
				{
					if (File((short)i).FileID > max)
					{
						max=File((short)i).FileID;
					}
				}
				return max;
			}
		}

		public short MaxFileNumber
		{
			get 
			{
				short max=0;
				for(int i=0;i<Items.Count;i++)
				{
					if (File((short)i).FileNumber > max)
					{
						max=File((short)i).FileNumber;
					}
				}
				return max;
			}
		}

		public short AddFile(string directory, ref string filename)
		{
			short key = Data.Dirs.AddDir(directory);
			uint flags=0;
			// The entry keeps the file name exactly as it was passed in. Only the caller's
			// variable is replaced afterwards.
			FileEntry fil= new FileEntry((short)(MaxID+1), key, (short)(MaxFileNumber+1),flags,filename);
			Add(fil);
			EntriesCount++;
			// The ref argument is overwritten with a name derived from the original name and this
			// entry's file number, so the caller receives the converted form.
			filename = Tools.GetDosFilename(filename, fil.FileNumber);

			return fil.FileID;
		}



		public short AddFile(string directory, ref string filename, uint flags)
		{
			short key = Data.Dirs.AddDir(directory);
			FileEntry fil= new FileEntry((short)(MaxID+1), key, (short)(MaxFileNumber+1),flags,filename);
			Add(fil);
			EntriesCount++;
			filename = Tools.GetDosFilename(filename, fil.FileNumber);

			return fil.FileID;
		}
		
		public short AddFile(string directory, ref string filename, string source, uint flags)
		{
			short key = Data.Dirs.AddDir(directory);
			FileEntry fil = new FileEntry((short)(MaxID+1), key, (short)(MaxFileNumber+1),flags,filename, source);
			Add(fil);
			EntriesCount++;
			filename = Tools.GetDosFilename(filename, fil.FileNumber);
			return fil.FileID;
		}

	}
}
