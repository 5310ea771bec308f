using Cinch;
using NorvaVia.IO.COFE.UserControls.Model;

namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    /// <summary>
    /// View model of one entry in a list or tree; EmbeddedModel is the entry's model.
    /// </summary>
    public class ExAViewModel : ViewModelBase
    {
        public ExAViewModel(ExAModel model)
        {
            EmbeddedModel = model;
        }

        public ExAModel EmbeddedModel { get; private set; }
    }
}
