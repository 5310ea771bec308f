// Replacement for Cinch.ViewModelBase of the MVVM library Cinch: holds only the members called.
using System;

namespace Cinch
{
    /// <summary>Base of the view models: property change notification and OnDispose.</summary>
    public abstract class ViewModelBase : ValidatingObject, IDisposable
    {
        public void Dispose()
        {
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
