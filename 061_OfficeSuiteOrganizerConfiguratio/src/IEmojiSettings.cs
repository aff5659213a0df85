/*
 * Declares the emoji settings group, which keeps recent emojis as one plus-joined string with a
 * default set.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Configuration
{
  [GenerateSettingsRepositoryExtensionMethods("IEmojiSettings")]
  public interface IEmojiSettings : ISettings
  {
    [DefaultValue("😀+🤣+🙂+😉+🥰+😘+😋+😐+👋+👍+🤝+👏")]
    string RecentEmojis { get; set; }
  }
}
