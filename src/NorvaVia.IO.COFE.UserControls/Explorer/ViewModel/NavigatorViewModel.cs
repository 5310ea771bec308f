/*
 * _back and _forward are stacks whose tops are the directories next to _currentDirectory on either
 * side. Every move ends in setCurrent, which raises the change. GoBack and GoForward pop without a
 * check, so CanGoBack and CanGoForward must be true before they are called.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Cinch;

namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    /// <summary>
    /// Navigation history: setting CurrentDirectory puts the previous one on the back list and
    /// clears the forward list; GoBack / GoForward move between the two lists; GoUp goes to the
    /// parent as a new step.
    /// </summary>
    public class NavigatorViewModel : RootModelBase
    {
        private IDirectoryInfoExA _currentDirectory;
        private Stack<IDirectoryInfoExA> _back = new Stack<IDirectoryInfoExA>();
        private Stack<IDirectoryInfoExA> _forward = new Stack<IDirectoryInfoExA>();

        static PropertyChangedEventArgs currentDirectoryChangeArgs = ObservableHelper.CreateArgs<NavigatorViewModel>(x => x.CurrentDirectory);

        public IDirectoryInfoExA CurrentDirectory
        {
            get { return _currentDirectory; }
            set
            {
                // Null is ignored, so GoUp at a root changes nothing; the same directory again
                // adds no history step.
                if (value == null || Equals(_currentDirectory, value)) return;
                // The first directory set has no predecessor to push.
                if (_currentDirectory != null)
                    _back.Push(_currentDirectory);
                // Example: after A, B, C then two GoBack calls, the current directory is A and the
                // forward stack holds C, B; setting D pushes A and clears the forward stack.
                _forward.Clear();
                setCurrent(value);
            }
        }

        public bool CanGoBack { get { return _back.Count > 0; } }
        public bool CanGoForward { get { return _forward.Count > 0; } }
        /// <summary>
        /// These values are computed on each read; no property change is raised for them.
        /// </summary>
        public bool CanGoUp { get { return _currentDirectory != null && _currentDirectory.Parent != null; } }

        public void GoBack()
        {
            // Calls setCurrent directly rather than the setter, so the forward stack is not
            // cleared.
            _forward.Push(_currentDirectory);
            setCurrent(_back.Pop());
        }

        public void GoForward()
        {
            _back.Push(_currentDirectory);
            setCurrent(_forward.Pop());
        }

        public void GoUp()
        {
            CurrentDirectory = _currentDirectory.Parent;
        }

        /// <summary>
        /// The single place where the current directory changes together with its notification.
        /// </summary>
        void setCurrent(IDirectoryInfoExA dir)
        {
            _currentDirectory = dir;
            NotifyPropertyChanged(currentDirectoryChangeArgs);
        }
    }
}
