/*
 * Banner view model holding settings and close commands that its creator assigns.
 */
using System.Windows.Input;

namespace MiraLor.Banderols.UI.LocalizedFunctionsBanderol
{
    public class LocalizedFunctionsBanderolViewModel : BanderolViewModel
    {
        public ICommand GotoSettingsCommand { get; set; }

        public ICommand CloseCommand { get; set; }
    }
}
