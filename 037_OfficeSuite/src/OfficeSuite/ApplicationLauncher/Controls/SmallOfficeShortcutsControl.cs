using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QuareFen.Modules;

namespace OfficeSuite.ApplicationLauncher.Controls
{
    /// <summary>
    /// One button a program of the suite; each runs the data context's LaunchApplicationCommand with
    /// its module.
    /// </summary>
    public class SmallOfficeShortcutsControl : UserControl
    {
        private static readonly (string Name, Modules Module)[] Shortcuts =
        {
            ("Documents", Modules.Documents),
            ("Sheets", Modules.Sheets),
            ("Slides", Modules.Slides),
            ("PDF", Modules.Pdf),
            ("Mail", Modules.Mail)
        };

        public SmallOfficeShortcutsControl()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(24) };
            foreach (var shortcut in Shortcuts)
            {
                var button = new Button { Content = shortcut.Name, Margin = new Thickness(4), CommandParameter = shortcut.Module };
                button.SetBinding(Button.CommandProperty, new Binding("LaunchApplicationCommand"));
                panel.Children.Add(button);
            }

            Content = panel;
        }
    }
}
