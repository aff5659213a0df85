/*
 * Loads the built-in themes from the .thmx files in a Resources folder next to the running
 * assembly, creating them all concurrently through the theme implementer and returning them sorted
 * by name.
 */
using MiraLor.ViewModels;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace MiraLor.Controls.SideBars.ThemesSideBar;
internal static class ThemesReader
{
    internal static async Task<IEnumerable<ThemeInfoViewModelBase>> GetBuildInThemes(IThemeable themesImplementer)
    {
        var buildInThemes = new List<ThemeInfoViewModelBase>();

        var execAssemblyLocation = Assembly.GetExecutingAssembly().Location;
        // The path is cut after its last backslash, so an assembly at ...\bin\App.dll gives
        // ...\bin\Resources\; files whose creation yields null are dropped.
        var themeList = (await Task.WhenAll(Directory.GetFiles(execAssemblyLocation.Remove(execAssemblyLocation.LastIndexOf("\\") + 1) + "Resources\\")
                                                         .Where(file => file.EndsWith(".thmx"))
                                                         .Select(file => themesImplementer.CreateThemeAsync(file))))
                        .Where(r => r != null);

        buildInThemes.AddRange(themeList);

        buildInThemes.Sort((lhs, rhs) => string.Compare(lhs.Name, rhs.Name));

        return buildInThemes;
    }
}
