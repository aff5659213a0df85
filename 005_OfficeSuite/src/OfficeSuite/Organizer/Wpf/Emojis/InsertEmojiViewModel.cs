using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.Emojis;

/// <summary>
/// What an editor hands to the emoji window (IEmojiWindowService) when the user inserts an emoji.
/// </summary>
public class InsertEmojiViewModel : BindableBase
{
}
