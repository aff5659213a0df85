/*
 * Banner view model with one command assigned by its creator.
 */
using System.Windows.Input;

namespace MiraLor.Banderols.UI.RecognizeTextBanderol
{
    public class RecognizeTextBanderolViewModel : BanderolViewModel
    {
        public ICommand Command { get; set; }
    }
}
