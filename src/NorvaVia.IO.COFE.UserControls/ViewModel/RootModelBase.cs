using Cinch;

namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    /// <summary>
    /// Base of the view models a control holds as its RootModel (and DataContext).
    /// </summary>
    public abstract class RootModelBase : ViewModelBase
    {
    }
}
