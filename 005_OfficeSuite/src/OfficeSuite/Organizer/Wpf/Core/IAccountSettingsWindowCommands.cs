/*
 * Exposes the single WindowClosing composite command of an account settings window.
 */
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IAccountSettingsWindowCommands
{
    CompositeCommand WindowClosing { get; }
}
