/*
 * Holds a shared command, created once in the static constructor, that clears the TextBox passed
 * as its parameter.
 */
using System.Windows.Controls;
using Prism.Commands;

namespace OfficeSuite.Organizer.App.Wizard.Styles
{
    public static class WizardCommands
    {
        static WizardCommands()
        {
            ClearTextBoxCommand = new DelegateCommand<TextBox>(textBox => textBox.Clear());
        }

        public static DelegateCommand<TextBox> ClearTextBoxCommand { get; }
    }
}
