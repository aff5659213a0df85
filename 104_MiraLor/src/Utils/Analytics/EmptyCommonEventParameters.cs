/*
 * Always reports the Release update channel and ignores any value assigned to it.
 */
using MiraLor.AutoUpdate;
using MiraLor.Controls.FileMenuWindow.Account;

namespace MiraLor.Utils.Analytics
{
    public class EmptyCommonEventParameters : ICommonEventParameters, IUpdateChannelStore
    {
        public UpdateChannel UpdateChannel
        {
            get => UpdateChannel.Release;
            set { }
        }
    }
}
