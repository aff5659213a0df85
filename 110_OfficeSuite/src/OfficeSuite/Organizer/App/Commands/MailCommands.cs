/*
 * Defines the mail application's command set on OfficeCommandsBase: a static routed Reply command,
 * the command set name "Mail", and the system temp folder as the code file prefix.
 */
using System.IO;
using System.Windows.Input;
using MiraLor.ResourceManagement;

namespace OfficeSuite.Organizer.App.Commands
{
    public class MailCommands : OfficeCommandsBase
    {
        /// <summary>
        /// Created once for the type, with MailCommands as owner, so every instance shares the same
        /// Reply command.
        /// </summary>
        public static RoutedCommand Reply { get; private set; } = new RoutedCommand("Reply", typeof(MailCommands));

        public MailCommands()
        {
            EnsureManualCommandsDelegate = EnsureManualCommands;
            // An empty lambda, so this delegate is set but does nothing when invoked.
            EnsureAutomaticCommandsDelegate = () => { };


        }

        public override void InitializeCommandDescriptors()
        {

        }

        static void EnsureManualCommands()
        {

        }

        public override string ApplicationCommandsName
        {
            get
            {
                return "Mail";
            }
        }

        public override string CodeFilePrefix
        {
            get
            {
                return Path.GetTempPath();
            }
        }
    }
}
