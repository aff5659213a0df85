using System.Runtime.CompilerServices;
using Prism.Mvvm;

namespace MiraLor
{
    /// <summary>
    /// Base of the framework's view models: property change notification by name.
    /// </summary>
    public abstract class ViewModelBase : BindableBase
    {
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
