using System.IO.Tools;

namespace NorvaVia.IO.COFE.UserControls.Model
{
    /// <summary>
    /// One progress report of an operation, as its list in the progress tree shows it.
    /// </summary>
    public class ProgressModel
    {
        public ProgressModel(ProgressRoutedEventArgs args)
        {
            Text = args.Text;
            WorkStatus = args.WorkStatus;
            WorkResult = args.WorkResult;
        }

        public string Text { get; private set; }
        public WorkStatusType WorkStatus { get; private set; }
        public WorkResultType WorkResult { get; private set; }
    }
}
