/*
 * Exposes two get-only lists of view models: apps to switch to and options for creating new
 * documents.
 */
using System.Collections.Generic;

namespace MiraLor.ViewModels.AppSwitcher
{
    public interface IAppSwitcher
    {
        List<AppSwitchDetailsViewModel> AppsDetails { get; }

        List<CreateNewDocDetailsViewModel> CreateNewDocs { get; }
    }
}
