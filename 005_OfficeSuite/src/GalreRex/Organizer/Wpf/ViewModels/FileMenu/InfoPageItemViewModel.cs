using GalreRex.Organizer.Core;
using GalreRex.Organizer.Wpf.CloudManagers;
using Prism.Commands;
using Prism.Mvvm;

namespace GalreRex.Organizer.Wpf.ViewModels.FileMenu
{
    public abstract class InfoPageItemViewModel : BindableBase
    {
        /// <summary>
        /// Protected so only derived page items can be created.
        /// </summary>
        protected InfoPageItemViewModel() { }
    }
}
