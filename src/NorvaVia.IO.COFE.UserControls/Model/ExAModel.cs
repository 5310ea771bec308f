using System;
using System.ComponentModel;
using Cinch;

namespace NorvaVia.IO.COFE.UserControls.Model
{
    /// <summary>
    /// An entry as the lists hold it: names and times are read from EmbeddedEntry; EntryType is set
    /// by the subclasses; OverridePosition is a manual place in the list, -1 for none.
    /// </summary>
    public class ExAModel : ValidatingObject
    {
        private EntryType _entryType;
        private int _overridePosition = -1;

        static PropertyChangedEventArgs entryTypeChangeArgs = ObservableHelper.CreateArgs<ExAModel>(x => x.EntryType);
        static PropertyChangedEventArgs overridePositionChangeArgs = ObservableHelper.CreateArgs<ExAModel>(x => x.OverridePosition);

        public ExAModel(IFileSystemInfoExA entry)
        {
            EmbeddedEntry = entry;
        }

        public IFileSystemInfoExA EmbeddedEntry { get; private set; }

        public EntryType EntryType
        {
            get { return _entryType; }
            set { _entryType = value; NotifyPropertyChanged(entryTypeChangeArgs); }
        }

        public int OverridePosition
        {
            get { return _overridePosition; }
            set { _overridePosition = value; NotifyPropertyChanged(overridePositionChangeArgs); }
        }

        public string Name { get { return EmbeddedEntry.Name; } }
        public string Label { get { return EmbeddedEntry.Label; } }
        public string ParseName { get { return EmbeddedEntry.ParseName; } }
        public DateTime CreationTime { get { return EmbeddedEntry.CreationTime; } }
        public DateTime LastWriteTime { get { return EmbeddedEntry.LastWriteTime; } }
        public DateTime LastAccessTime { get { return EmbeddedEntry.LastAccessTime; } }
    }
}
