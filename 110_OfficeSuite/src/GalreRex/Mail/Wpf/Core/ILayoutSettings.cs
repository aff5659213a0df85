/*
 * Layout settings that can be loaded and saved. They hold numeric values for the account pane and
 * for the mail list and viewer in each layout orientation, plus the main layout type.
 */
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Organizer.Common.Enums;

namespace GalreRex.Mail.Wpf.Core
{
    public interface ILayoutSettings: ILoadable, ISaveable
    {
        double AccountItems { get; set; }
        double VerticalLayoutMailListView { get; set; }
        double VerticalLayoutMailViewer { get; set; }
        double HorizontalLayoutMailListView { get; set; }
        double HorizontalLayoutMailViewer { get; set; }
        MainLayoutType MainLayoutType { get; set; }
    }
}
