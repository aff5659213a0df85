using System.Collections.Generic;
using System.Windows.Media;
using MiraLor.Controls.SideBars.ThemesSideBar;

namespace MiraLor
{
    /// <summary>
    /// A theme's colour set as the themes side bar lists it: its name, its colours in the stored
    /// order (Dark1, Light1, Dark2, Light2, Accent1 to Accent6, Hyperlink, FollowHyperlink), and
    /// where it comes from.
    /// </summary>
    public abstract class ColorSetBase : IGroupSet
    {
        protected ColorSetBase(SetType type)
        {
            Type = type;
        }

        public string ThemeSetName { get; set; }

        public string LocalizationName { get; set; }

        public List<Color> Colors { get; } = new List<Color>();

        public SetType Type { get; }

        public bool IsCurrent { get; set; }

        public bool IsSavedSet { get; set; }
    }
}
