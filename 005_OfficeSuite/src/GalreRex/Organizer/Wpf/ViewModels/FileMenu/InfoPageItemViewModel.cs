/*
 * Abstract bindable base for file-menu info page item view models.
 */
using Prism.Commands;
using Prism.Mvvm;

namespace GalreRex.Organizer.Wpf.ViewModels.FileMenu
{
    public abstract class InfoPageItemViewModel : BindableBase
    {
        protected InfoPageItemViewModel() { }
    }
}
