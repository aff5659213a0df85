/*
 * Info-page item type that declares no members beyond its base.
 */
using GalreRex.Organizer.Wpf.ViewModels.FileMenu;

namespace OfficeSuite.Mail.Wpf.ViewModels.FileMenu
{
    public class UpgradeToPremiumViewModel : InfoPageItemViewModel
    {
        public UpgradeToPremiumViewModel()
        {
        }
    }
}
