/*
 * Declares getting and setting the TabStop list as a whole.
 */
using System.Collections.Generic;

namespace OfficeSuite.Wpf.Controls.Rulers
{
    public interface ITabsAccessor
    {
        void SetTabs(IList<TabStop> tabs);
        IList<TabStop> GetTabs();
    }
}
