using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor.Controls.SideBars.ThemesSideBar;

namespace MiraLor
{
    /// <summary>
    /// A colour set read from the built-in theme sets or kept by the user; a saved set carries the
    /// command that deletes it.
    /// </summary>
    public class ColorSet : ColorSetBase
    {
        public ColorSet(SetType type) : base(type)
        {
        }

        public ICommand DeleteThemeColorSetCommand { get; set; }

        /// <summary>
        /// Copies the colours, so the set never shares its list with the one it was given.
        /// </summary>
        public void SetColors(List<Color> colors)
        {
            Colors.Clear();
            Colors.AddRange(colors);
        }
    }
}
