/*
 * Banner view model for restriction info; creator sets signed state, description, icon and
 * command.
 */
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace MiraLor.Banderols.UI.RestrictionsInfoBanderol
{
    public class RestrictionsInfoBanderolViewModel : BanderolViewModel
    {
        public bool IsSigned { get; set; }
        
        public string Description { get; set; }

        public ICommand Command { get; set; }

        public BitmapImage Icon { get; set; }
    }
}
