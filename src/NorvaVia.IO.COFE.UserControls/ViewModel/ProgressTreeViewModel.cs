/*
 * Groups progress reports by ID into one ProgressListViewModel per ID. A dictionary gives lookup
 * by ID, and an observable list for binding keeps the newest ID first.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cinch;

namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    public class ProgressTreeViewModel : ViewModelBase
    {
        private Dictionary<uint, ProgressListViewModel> _lookupList = new Dictionary<uint, ProgressListViewModel>();
        private DispatcherNotifiedObservableCollection<ProgressListViewModel> _progressLists = new DispatcherNotifiedObservableCollection<ProgressListViewModel>() ;

        static readonly PropertyChangedEventArgs progressListsChangeArgs = ObservableHelper.CreateArgs<ProgressTreeViewModel>(x => x.ProgressLists);
        
        public ProgressTreeViewModel()
            : base()
        {
        }


        public void AddProgress(ProgressRoutedEventArgs args)
        {
            // Example: reports with IDs 5, 7, 5 leave ProgressLists as [7, 5], and the second 5
            // goes into the existing list instead of a new one.
            if (_lookupList.Keys.Contains(args.ID))
            {
                _lookupList[args.ID].AddProgress(args);
            }
            else
            {
                ProgressListViewModel p = new ProgressListViewModel(args);
                _lookupList.Add(args.ID, p);
                ProgressLists.Insert(0, p);
            }
        }


        public DispatcherNotifiedObservableCollection<ProgressListViewModel> ProgressLists
        {
            get { return _progressLists; }
            set
            {
                // The dictionary is not cleared here, so IDs already seen keep feeding their
                // existing list objects.
                _progressLists = value;
                NotifyPropertyChanged(progressListsChangeArgs);
            }
        }
    }
}
