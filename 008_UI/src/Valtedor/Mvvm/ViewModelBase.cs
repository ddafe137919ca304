using System;

namespace Valtedor.Mvvm
{
    /// <summary>
    /// Base of every view model; the navigation store disposes a view model it leaves.
    /// </summary>
    public abstract class ViewModelBase : BindableBase, IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}
