/*
 * View model for the preview panel; adds no members to RootModelBase.
 */
namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    public class PreviewPanelViewModel : RootModelBase
    {

        public PreviewPanelViewModel()
            : base()
        {
        }
    }
}
