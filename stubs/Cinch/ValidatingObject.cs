// Replacement for Cinch.ValidatingObject of the MVVM library Cinch: holds only the members called.
using System.ComponentModel;

namespace Cinch
{
    /// <summary>A model that announces its property changes (no validation rule is called).</summary>
    public abstract class ValidatingObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, args);
        }
    }
}
