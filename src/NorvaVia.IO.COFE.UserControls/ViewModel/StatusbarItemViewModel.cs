/*
 * A view model for one status bar entry holds a header, a value and flags for loading, visibility
 * and whether the entry spans a whole line. Each property setter stores the new value and then
 * raises a change notification through the Cinch ViewModelBase, so bound views refresh. The
 * notification is raised even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Linq.Expressions;

using Cinch;
using System.Windows;
using System.Diagnostics;

namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    public class StatusbarItemViewModel : ViewModelBase
    {
        private string _header;
        private object _value;
        private bool _fullLine = false;
        private bool _isLoading = false;
        /// <summary>
        /// Entries start visible. Loading and full-line default to false unless a constructor sets
        /// them.
        /// </summary>
        private bool _isVisible = true;
        /// <summary>
        /// These event args are built once for the type from a lambda that names each property, and
        /// every setter reuses its own instance.
        /// </summary>
        private static PropertyChangedEventArgs valueChangeArgs = ObservableHelper.CreateArgs<StatusbarItemViewModel>(x => x.Value);
        private static PropertyChangedEventArgs headerChangeArgs = ObservableHelper.CreateArgs<StatusbarItemViewModel>(x => x.Header);
        private static PropertyChangedEventArgs isLoadingChangeArgs = ObservableHelper.CreateArgs<StatusbarItemViewModel>(x => x.IsLoading);
        private static PropertyChangedEventArgs occupyFullLineChangeArgs = ObservableHelper.CreateArgs<StatusbarItemViewModel>(x => x.OccupyFullLine);
        private static PropertyChangedEventArgs isVisibleChangeArgs = ObservableHelper.CreateArgs<StatusbarItemViewModel>(x => x.IsVisible);

        /// <summary>
        /// Null checks use Debug.Assert only, so a release build still accepts a null header or
        /// value.
        /// </summary>
        public StatusbarItemViewModel(string header, object value, bool fullLine)
        {
            Debug.Assert(header != null);
            Debug.Assert(value != null);
            _header = header;
            _value = value;
            _fullLine = fullLine;
        }
        /// <summary>
        /// This overload leaves the full-line flag at its default of false.
        /// </summary>
        public StatusbarItemViewModel(string header, object value)
        {
            Debug.Assert(header != null);
            Debug.Assert(value != null);
            _header = header;
            _value = value;
        }

        /// <summary>
        /// The single-string form makes a text-only entry with an empty header that always starts
        /// on a full line.
        /// </summary>
        public StatusbarItemViewModel(string value)
        {
            Debug.Assert(value != null);
            _header = "";
            _value = value;
            _fullLine = true;
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; NotifyPropertyChanged(valueChangeArgs); }
        }
        public string Header
        {
            get { return _header; }
            set { _header = value; NotifyPropertyChanged(headerChangeArgs); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; NotifyPropertyChanged(isLoadingChangeArgs); }
        }

        public bool OccupyFullLine
        {
            get { return _fullLine; }
            set { _fullLine = value; NotifyPropertyChanged(occupyFullLineChangeArgs); }
        }
        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; NotifyPropertyChanged(isVisibleChangeArgs); }
        }
       
    }
}
