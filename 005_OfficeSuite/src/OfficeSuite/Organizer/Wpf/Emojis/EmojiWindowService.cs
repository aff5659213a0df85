using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Emojis;

/// <summary>
/// Shows the emoji window of an editor (the compose window's, modeless; the signature editor's, modal) over its
/// owner, on the editor's InsertEmojiViewModel. Written from its callers; no part held it.
/// </summary>
internal class EmojiWindowService : IEmojiWindowService
{
    public void ShowInsertEmojiWindow(Window owner, InsertEmojiViewModel viewModel, bool showDialog)
    {
        var window = new Window
        {
            Owner = owner,
            DataContext = viewModel,
            Width = 320,
            Height = 240,
            ShowInTaskbar = false,
            WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
        };

        if (showDialog)
        {
            window.ShowDialog();
        }
        else
        {
            window.Show();
        }
    }
}
