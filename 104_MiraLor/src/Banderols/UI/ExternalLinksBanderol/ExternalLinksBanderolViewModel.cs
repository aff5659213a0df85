/*
 * Banner view model whose message and update/stop commands are assigned by its creator and may be
 * null.
 */
using System.Windows.Input;

namespace MiraLor.Banderols.UI.ExternalLinksBanderol
{
    public class ExternalLinksBanderolViewModel : BanderolViewModel
    {
        public string? Message { get; set; }
        
        public ICommand? UpdateExternalLinks { get; set; }
        
        public ICommand? StopUpdatingExternalLinks { get; set; }
    }
}
