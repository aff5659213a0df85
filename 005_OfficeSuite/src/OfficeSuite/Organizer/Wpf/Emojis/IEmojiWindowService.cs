/*
 * Shows the insert-emoji window for an owner, either modally or not, chosen by a flag.
 */
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Emojis;

public interface IEmojiWindowService
{
    void ShowInsertEmojiWindow(Window owner, InsertEmojiViewModel viewModel, bool showDialog);
}
