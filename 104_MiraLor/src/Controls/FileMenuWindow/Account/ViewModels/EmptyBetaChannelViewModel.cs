using QuareFen.Configuration.Installer;

namespace MiraLor.Controls.FileMenuWindow.Account.ViewModels
{
    public class EmptyBetaChannelViewModel : IBetaChannelViewModel
    {
        public UpdateChannel IsBetaUser { get => UpdateChannel.Release; set { } }

        public void Dispose()
        {
        }
    }
}
