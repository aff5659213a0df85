/*
 * Holds a named group of theme view models in an observable collection, so bound lists follow
 * additions and removals.
 */
using MiraLor.ViewModels;
using System.Collections.ObjectModel;

namespace MiraLor.Controls.SideBars.ThemesSideBar;
public sealed class ThemeGroupThumbnailInfoViewModel<T> where T : ThemeInfoViewModelBase
{
    public string Name { get; set; }

    public ObservableCollection<T> Items { get; set; }
}
