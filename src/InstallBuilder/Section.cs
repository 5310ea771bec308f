using System.Collections;
using System.Diagnostics;
namespace NorvaVia.InstallBuilder
{
	/// <summary>
	/// Base class for all sections. Wraps functionality for all other sections, leaving less work for coder to do
	/// create a new section.
	/// </summary>
	internal class Section
	{
		/// <summary>
		/// Kept in step by hand with the Add helpers of each subclass; Clear does not reset it.
		/// </summary>
		public short EntriesCount;
		public int Offset;
		protected ArrayList Items;

		public Section()
		{
			Items = new ArrayList();
		}

		public int Count {
			get 
			{
				return Items.Count;
			}
		}

		public virtual void Clear()
		{
			Items.Clear();
		}

		public void Add(object item) 
		{
			Items.Add(item);
		}


		/// <summary>
		/// Every item must be an Entry, or the cast throws.
		/// </summary>
		public int MinLength()
		{
			int length=0;
			for(int i=0;i<Items.Count;i++)
			{
				length+=((Entry)Items[i]).MinLength();
			}
			return length;
		}

		public void DebugClass(string name)
		{
			Debug.WriteLine(string.Format ("{0,-13} = Entries({1}), Offset({2})",name,EntriesCount,Offset));	
			for(int i=0;i<Items.Count;i++)
			{
				((Entry)Items[i]).DebugClass();
			}
		}
	}


}
