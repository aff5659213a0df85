/*
 * List view entries that raise property changes and may be expandable groups.
 */
namespace OfficeSuite.Organizer.Wpf.Controls;

public interface IListViewDataItem : System.ComponentModel.INotifyPropertyChanged
{
    public bool IsGroup { get; }

    public bool IsExpanded { get; set; }
}
