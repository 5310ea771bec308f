/*
 * Groups progress reports that share one ID into a bindable list and exposes the latest status and
 * result of that work. The constructor copies ID, text and work type from the first report, then
 * passes it through AddProgress. Each later AddProgress call appends a ProgressModel and
 * overwrites WorkStatus and WorkResult, which raise property-change notifications.
 */
using Cinch;
using NorvaVia.IO.COFE.UserControls.Model;
using System.ComponentModel;
using System.IO.Tools;


namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    public class ProgressListViewModel : ViewModelBase
    {
        public ProgressListViewModel(ProgressRoutedEventArgs args)
        {
            ID = args.ID;
            Text = args.Text;
            Work = args.Work;
            // ID must be assigned before this call, or the ID check in AddProgress would compare
            // against zero.
            AddProgress(args);
        }

        public void AddProgress( ProgressRoutedEventArgs args)
        {
            // Debug.Assert runs only in debug builds, so in other builds a report with a different
            // ID is still appended.
            System.Diagnostics.Debug.Assert(args.ID == ID);
            ProgressItems.Add(new ProgressModel(args));
            WorkStatus = args.WorkStatus;
            WorkResult = args.WorkResult;
        }

        public uint ID { get; private set; }
        public WorkType Work { get; private set; }
        public string Text { get; private set; }

        #region WorkStatus property

        WorkStatusType _workStatus;
        /// <summary>
        /// The event args are built once per type and reused on every notification.
        /// </summary>
        static readonly PropertyChangedEventArgs workStatusChangeArgs = ObservableHelper.CreateArgs<ProgressListViewModel>(x => x.WorkStatus);

        public WorkStatusType WorkStatus
        {
            get { return _workStatus; }
            set
            {
                // Notification is raised on every set, even when the value is unchanged.
                _workStatus = value;
                NotifyPropertyChanged(workStatusChangeArgs);
            }
        }

        #endregion WorkStatus property

        #region WorkResult property

        WorkResultType _workResult;
        static readonly PropertyChangedEventArgs workResultChangeArgs = ObservableHelper.CreateArgs<ProgressListViewModel>(x => x.WorkResult);

        public WorkResultType WorkResult
        {
            get { return _workResult; }
            set
            {
                _workResult = value;
                NotifyPropertyChanged(workResultChangeArgs);
            }
        }

        #endregion WorkResult property


        #region ProgressItems property

        DispatcherNotifiedObservableCollection<ProgressModel> _progressItems = new DispatcherNotifiedObservableCollection<ProgressModel>();
        
        static readonly PropertyChangedEventArgs progressItemsChangeArgs = ObservableHelper.CreateArgs<ProgressListViewModel>(x => x.ProgressItems);

        public DispatcherNotifiedObservableCollection<ProgressModel> ProgressItems
        {
            get { return _progressItems; }
            set
            {
                // Replacing the collection notifies bindings, and AddProgress then appends to the
                // new collection.
                _progressItems = value;
                NotifyPropertyChanged(progressItemsChangeArgs);
            }
        }

        #endregion ProgressItems property
    }
}
