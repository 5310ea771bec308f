using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorvaVia.IO.COFE.UserControls.Model;
using NorvaVia.IO.COFE.UserControls.ViewModel;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// The current directory's entries (part PART_ListView); double click or Return opens the
    /// selected entry.
    /// </summary>
    public class FileList : Control
    {
        public static readonly DependencyProperty MultiSelectProperty = DependencyProperty.Register("MultiSelect",
            typeof(bool), typeof(FileList), new PropertyMetadata(true));

        private ListView _listView;

        static FileList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FileList), new FrameworkPropertyMetadata(typeof(FileList)));
        }

        public FileList()
        {
            this.DataContext = RootModel = new FileListViewModel();
            SelectedEntries = new List<IFileSystemInfoExA>();
        }

        public FileListViewModel RootModel { get; private set; }
        public IList<IFileSystemInfoExA> SelectedEntries { get; private set; }

        public bool MultiSelect
        {
            get { return (bool)GetValue(MultiSelectProperty); }
            set { SetValue(MultiSelectProperty, value); }
        }

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FileList));

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _listView = (ListView)GetTemplateChild("PART_ListView");
            _listView.SelectionChanged += (o, e) =>
            {
                List<IFileSystemInfoExA> selected = new List<IFileSystemInfoExA>();
                foreach (ExAModel model in _listView.SelectedItems)
                    selected.Add(model.EmbeddedEntry);
                SelectedEntries = selected;
                RaiseEvent(new RoutedEventArgs(SelectionChangedEvent));
            };
            _listView.MouseDoubleClick += (o, e) => openSelected();
            _listView.KeyDown += (o, e) => { if (e.Key == Key.Return) openSelected(); };
        }

        void openSelected()
        {
            ExAModel model = _listView.SelectedItem as ExAModel;
            if (model != null)
                RootModel.Open(model);
        }
    }
}
