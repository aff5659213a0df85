/*
 * Defines the "Mail" command set for OfficeCommandsBase. It exposes a shared Reply routed command,
 * installs empty manual and automatic command setup delegates, and registers one ribbon
 * descriptor, "InsertTableXxY".
 */
using System.Windows.Input;
using MiraLor.ResourceManagement;
using System.IO;

namespace OfficeSuite.Organizer.App.Commands;

public class MailCommands : OfficeCommandsBase
{
    /// <summary>
    /// Static, so every MailCommands instance shares this one command.
    /// </summary>
    public static RoutedCommand Reply { get; private set; } = new RoutedCommand("Reply", typeof(MailCommands));


    public MailCommands()
    {
        EnsureManualCommandsDelegate = EnsureManualCommands;
        EnsureAutomaticCommandsDelegate = delegate
        {
        };
    }

    public override void InitializeCommandDescriptors()
    {
        ControlsManager.AddDescriptor("InsertTableXxY", new RibbonControlDescriptor("InsertTableXxY", "ttInsertTableXxY", "tdInsertTableXxY", null, "miInsertTableXxY", "InsertTableXxY", null, "atInsertTableXxY"));
    }

    private static void EnsureManualCommands()
    {
    }

    public override string ApplicationCommandsName => "Mail";

    /// <summary>
    /// Returns the system temp folder, re-read from Path.GetTempPath on each access.
    /// </summary>
    public override string CodeFilePrefix => Path.GetTempPath();
}
