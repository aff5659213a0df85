/*
 * Assigns each theme set to list groups by returning a list of group names, and WPF places the
 * item in every group named in a returned collection, so one set can appear under several
 * headings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace MiraLor.Controls.SideBars.ThemesSideBar;
internal class SetGroupDescription : GroupDescription
{
    protected string buildInGroup;
    protected string customGroup;
    protected string currentGroup;

    public SetGroupDescription(string buildInGroup, string customGroup, string currentGroup)
    {
        this.buildInGroup = buildInGroup;
        this.customGroup = customGroup;
        this.currentGroup = currentGroup;
    }

    /// <summary>
    /// A current set gets the current group plus either the built-in group or, if custom and saved,
    /// the custom group; an unsaved custom set that is not current gets an empty list, and a
    /// non-IGroupSet item gets null.
    /// </summary>
    public override object GroupNameFromItem(object item, int level, CultureInfo culture)
    {
        List<string> groupNames = null;

        IGroupSet set = item as IGroupSet;
        if (set != null)
        {
            groupNames = new List<string>();
            if (set.IsCurrent)
            {
                groupNames.Add(currentGroup);
            }

            if (set.Type == SetType.BuildIn)
            {
                groupNames.Add(buildInGroup);
            }
            else if (set.Type == SetType.Custom && set.IsSavedSet)
            {
                groupNames.Add(customGroup);
            }
        }

        return groupNames;
    }
}
