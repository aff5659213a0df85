/*
 * Provides in-app ids: the supported list is the sequence given to the constructor, and both
 * one-off ids are always empty strings.
 */
using System.Collections.Generic;

using MiraLor.WindowsStore.InApps;

namespace SynchronizerApp.UWP;

public class SynchronizerInAppIds : IUwpInAppIdsProvider
{
    public SynchronizerInAppIds(IEnumerable<string> supportedInAppIds)
    {
        SupportedInAppIds = supportedInAppIds;
    }

    public string OneOffStoreProductId { get; } = string.Empty;

    public string OneOffInAppId { get; } = string.Empty;

    public IEnumerable<string> SupportedInAppIds { get; }
}
