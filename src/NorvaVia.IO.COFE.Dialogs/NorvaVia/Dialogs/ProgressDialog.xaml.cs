using System;
using System.ComponentModel;
using System.IO.Tools;
using System.Windows;

namespace NorvaVia.Dialogs
{
    /// <summary>
    /// Progress window that works and archive jobs fill in, from their own threads: every member
    /// raises PropertyChanged and the bindings carry the change to the window's thread.
    /// </summary>
    public partial class ProgressDialog : Window, ICustomProgressDialog, INotifyPropertyChanged
    {
        string _header, _message, _subMessage, _source, _target;
        int _totalItems, _itemsCompleted;
        double _uiScale = 1;

        public ProgressDialog()
        {
            InitializeComponent();
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void set<T>(ref T field, T value, string name)
        {
            field = value;
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        // Title is the window's own property, so it is set on the window's thread.
        string ICustomProgressDialog.Title
        {
            get { return (string)Dispatcher.Invoke(new Func<object>(() => Title)); }
            set { Dispatcher.Invoke(new Action(() => Title = value)); }
        }

        public string Header { get { return _header; } set { set(ref _header, value, "Header"); } }
        public string Message { get { return _message; } set { set(ref _message, value, "Message"); } }
        public string SubMessage { get { return _subMessage; } set { set(ref _subMessage, value, "SubMessage"); } }
        public string Source { get { return _source; } set { set(ref _source, value, "Source"); } }
        public string Target { get { return _target; } set { set(ref _target, value, "Target"); } }
        public int TotalItems { get { return _totalItems; } set { set(ref _totalItems, value, "TotalItems"); } }
        public int ItemsCompleted { get { return _itemsCompleted; } set { set(ref _itemsCompleted, value, "ItemsCompleted"); } }
        public double UIScale { get { return _uiScale; } set { set(ref _uiScale, value, "UIScale"); } }

        public void ShowWindow()
        {
            Dispatcher.Invoke(new Action(Show));
        }
    }
}
