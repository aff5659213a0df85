/*
 * Layout state: pane sizes for the account list, and for the mail list and viewer in both vertical
 * and horizontal layouts. It also holds the layout types and options and separate viewer zoom
 * levels for the main and compose windows. It is loadable, saveable and raises property-change
 * notifications.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface ILayoutSettings : ILoadable, ISaveable, INotifyPropertyChanged
{
    double AccountItems { get; set; }

    double VerticalLayoutMailListView { get; set; }

    double VerticalLayoutMailViewer { get; set; }

    double HorizontalLayoutMailListView { get; set; }

    double HorizontalLayoutMailViewer { get; set; }

    MainLayoutType MainLayoutType { get; set; }

    MailLayoutType MailLayoutType { get; set; }

    MailLayoutOptions MailLayoutOptions { get; set; }

    double MainWindowMailViewerZoomLevel { get; set; }

    double ComposeWindowMailViewerZoomLevel { get; set; }
}
