/*
 * Exposes an IsVisible flag that raises change notifications and can be set only inside the class,
 * plus close and add command properties for binding.
 */
using Prism.Mvvm;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using System.Windows.Input;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Partial;
public class AddMissingContactsPopupViewModel : BindableBase
{

    private bool isVisible;

    public bool IsVisible
    {
        get => isVisible;
        private set => SetProperty(ref isVisible, value);
    }

    public ICommand CloseCommand { get; }

    public ICommand AddCommand { get; }
}
