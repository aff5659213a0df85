/*
 * Chooses which recent list to show: the top ten recents, the top ten favorites, or all.
 */
namespace MiraLor.RecentFiles.ViewModels;

internal enum RecentsType
{
    Top10Recent,
    Top10Favorite,
    All
}
