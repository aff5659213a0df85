/*
 * Exposes one static command that takes a TextBox parameter, focuses it and then empties its text.
 * The command is created once, in the static constructor.
 */
using System.Windows.Controls;
using Prism.Commands;

namespace OfficeSuite.Organizer.App.Wizard.Styles
{
    public static class WizardCommands
    {
        public static DelegateCommand<TextBox> ClearTextBoxCommand { get; }

        static WizardCommands()
        {
            ClearTextBoxCommand = new DelegateCommand<TextBox>(textBox =>
            {
                textBox.Focus();
                textBox.Clear();
            });
        }
    }
}
