/*
 * Bindable pair of a command name and its shortcut text; each setter raises PropertyChanged only
 * when the value actually changes.
 */
namespace OfficeSuite.Mail.Wpf.ViewModels.FileMenu
{
    using GalaSoft.MvvmLight;

    public class ShortcutViewModel : ViewModelBase
    {
        private string name;
        private string shortcut;

        public string Name
        {
            get => name;

            set
            {
                // Skips the notification when the same string is assigned again.
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public string Shortcut
        {
            get => shortcut;

            set
            {
                if (shortcut != value)
                {
                    shortcut = value;
                    RaisePropertyChanged("Shortcut");
                }
            }
        }
    }
}
