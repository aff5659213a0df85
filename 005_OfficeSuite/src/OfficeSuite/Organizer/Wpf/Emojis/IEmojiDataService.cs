/*
 * Holds all emojis and the recently used ones as observable collections, and saves changes to the
 * recent ones asynchronously.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Wpf.Emojis;

public interface IEmojiDataService
{
    ObservableCollection<EmojiViewModel> AllEmojis { get; }

    ObservableCollection<EmojiViewModel> RecentEmojis { get; }

    Task SaveRecentEmojiChanges();
}
