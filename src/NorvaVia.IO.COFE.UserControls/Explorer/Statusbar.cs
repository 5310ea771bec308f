/*
 * Status bar control that binds its template to itself. Update rebuilds Items from the item count
 * and the selection. A progress tree in the template shows a ProgressTreeViewModel, which
 * ProgressEventHandler feeds with each progress event.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using NorvaVia.IO.COFE.UserControls.ViewModel;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// Status items of the listing and selection, and the progress of running operations (part
    /// PART_ProgressTree); ProgressEventHandler takes the progress routed event.
    /// </summary>
    public class Statusbar : Control
    {
        /// <summary>
        /// Lives as long as the control and is handed to PART_ProgressTree each time the template
        /// is applied.
        /// </summary>
        private ProgressTreeViewModel _progressModel = new ProgressTreeViewModel();

        public ProgressRoutedEventHandler ProgressEventHandler;

        static Statusbar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Statusbar), new FrameworkPropertyMetadata(typeof(Statusbar)));
        }

        public Statusbar()
        {
            Items = new ObservableCollection<StatusbarItemViewModel>();
            this.DataContext = this;
            ProgressEventHandler = (o, e) => _progressModel.AddProgress(e);
        }

        public ObservableCollection<StatusbarItemViewModel> Items { get; private set; }

        /// <summary>
        /// Example: 12 items with one file selected give three entries: the item count text,
        /// Selected 1 and that file's Size. A single selected folder drops Size, and with no
        /// selection only the count remains.
        /// </summary>
        public void Update(int count, IList<IFileSystemInfoExA> selection)
        {
            Items.Clear();
            Items.Add(new StatusbarItemViewModel(string.Format(Translation.Texts.strItems, count)));
            if (selection.Count > 0)
                Items.Add(new StatusbarItemViewModel("Selected", selection.Count));
            if (selection.Count == 1 && selection[0] is IFileInfoExA)
                Items.Add(new StatusbarItemViewModel("Size", ((IFileInfoExA)selection[0]).Length));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ProgressTree tree = (ProgressTree)GetTemplateChild("PART_ProgressTree");
            tree.DataContext = tree.RootModel = _progressModel;
        }
    }
}
