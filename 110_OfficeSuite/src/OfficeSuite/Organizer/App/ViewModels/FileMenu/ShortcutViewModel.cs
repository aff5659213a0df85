/*
 * Holds one row of the shortcuts list: a display name and its gesture text, each of which notifies
 * only when its value actually changes.
 */
using MiraLor.Controls.Shortcuts.Models;
using OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;
using Prism.Commands;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu
{
    public class ShortcutViewModel : BindableBase
    {
        private string name;

        private string shortcut;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // String inequality here is ordinal, so a change in letter case alone still
                // notifies.
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string Shortcut
        {
            get
            {
                return shortcut;
            }
            set
            {
                if (shortcut != value)
                {
                    shortcut = value;
                    RaisePropertyChanged();
                }
            }
        }
    }
}
