/*
 * Wraps an IWork for data binding and copies its Title and ID into properties that raise change
 * notifications, so assigning a new work refreshes all three bound values.
 */
namespace NorvaVia.IO.COFE.UserControls.Model
{
    using System.ComponentModel;
    using System.IO.Tools;
    using Cinch;
    using System.Linq.Expressions;

    public class WorkModel : ValidatingObject
	{
        public WorkModel(IWork work)
        {
            EmbeddedWork = work;
        }

        /// <summary>
        /// Each argument object is built once per type and shared by every instance, so setters
        /// raise notifications without creating new arguments.
        /// </summary>
        private static PropertyChangedEventArgs workChangeArgs = ObservableHelper.CreateArgs<WorkModel>(x => x.EmbeddedWork);
        private static PropertyChangedEventArgs titleChangeArgs = ObservableHelper.CreateArgs<WorkModel>(x => x.Title);
        private static PropertyChangedEventArgs idChangeArgs = ObservableHelper.CreateArgs<WorkModel>(x => x.ID);

        private IWork _embeddedWork;
        public IWork EmbeddedWork
        {
            get
            {
                return _embeddedWork;
            }
            set
            {
                _embeddedWork = value;
                // Listeners to EmbeddedWork run before Title and ID are copied, so they still see
                // the previous work's values. A null work throws here after the field has changed.
                NotifyPropertyChanged(workChangeArgs);
                Title = _embeddedWork.Title;
                ID = _embeddedWork.ID;
            }
        }

        private string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                // Notifies even when the value is unchanged.
                _title = value;
                NotifyPropertyChanged(titleChangeArgs);
            }
        }

        private int _id;
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                NotifyPropertyChanged(idChangeArgs);
            }
        }

	}
}
