/*
 * Declares one string setting for recent emojis, defaulting to a plus-joined list.
 */
using System.ComponentModel;

namespace OfficeSuite.Organizer.Configuration
{
    public interface IOldEmojiSettings
    {
        [DefaultValue("😀+🤣+🙂+😉+🥰+😘+😋+😐+👋+👍+🤝+👏")]
        string RecentEmojis { get; set; }
    }
}
