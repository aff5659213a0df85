/*
 * Finds the first name, formatted from a pattern such as "Custom {0}" with 1, 2, 3 and so on, that
 * is not already taken; with "Custom 1" and "Custom 2" taken it returns "Custom 3".
 */
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.Controls.SideBars.ThemesSideBar;
internal class NameGenerator
{
    public bool NameExists(IEnumerable<string> names, string name)
    {
        return names == null ? false : names.Contains(name);
    }

    public string GetNextAvailableName(IEnumerable<string> names, string name)
    {
        int i = 1;

        while (NameExists(names, string.Format(name, i)))
        {
            i++;
        }

        return string.Format(name, i);
    }
}
