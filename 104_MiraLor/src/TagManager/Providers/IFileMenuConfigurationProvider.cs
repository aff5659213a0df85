/*
 * File menu configuration source with a Changed event for refreshes.
 */
using OfficeSuite.TagManager.FileMenu;

namespace MiraLor.TagManager.Providers;

public interface IFileMenuConfigurationProvider : IChangeable
{
    FileMenuConfiguration GetFileMenuConfiguration();
}
