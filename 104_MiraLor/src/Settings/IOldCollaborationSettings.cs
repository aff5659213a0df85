/*
 * Collaboration settings with change notification: a proxy port and the file ids that have
 * auto-save enabled.
 */
using QuareFen.Configuration;
using System.ComponentModel;

namespace MiraLor.Settings
{
    public interface IOldCollaborationSettings : INotifyPropertyChanged
    {
        int ProxyPort { get; set; }

        IItemCollection<string> FileIdsWithEnabledAutoSave { get; }
    }
}
