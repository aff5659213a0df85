/*
 * Holds the bindable state of one sheet tab: its name, color, protected-icon visibility and
 * protected-icon name. The name, color and visibility setters raise PropertyChanged only when the
 * value actually changes. ProtectedIcon is computed from the flag set by ChangeProtectedIcon, so
 * bindings see a new icon only when that method is asked to notify.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Spreadsheet.ViewModels
{
    public class SheetTabItem : INotifyPropertyChanged
    {
        private string name = string.Empty;
        private Color color;
        private Visibility protectedIconVisibillity = Visibility.Collapsed;

        /// <summary>
        /// These are the two names that ProtectedIcon chooses between.
        /// </summary>
        private static string whiteIcon = "ProtectedSheet_White";
        private static string grayIcon = "ProtectedSheet";
        /// <summary>
        /// Written only by ChangeProtectedIcon; it defaults to false, so the gray name is returned
        /// until that method sets it.
        /// </summary>
        bool _isWhite;

        public SheetTabItem()
        {
        }

        public string Name
        {
            get => name;
            set
            {
                // Assigning the same value again raises no event, which avoids needless binding
                // refreshes.
                if (value != name)
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public Visibility ProtectedIconVisibillity
        {
            get => protectedIconVisibillity;
            set
            {
                if (value != protectedIconVisibillity)
                {
                    protectedIconVisibillity = value;
                    OnPropertyChanged(nameof(ProtectedIconVisibillity));
                }
            }

        }

        /// <summary>
        /// With notify false, the flag still changes, but bound views keep showing the old icon
        /// until ProtectedIcon is notified or read again.
        /// </summary>
        public void ChangeProtectedIcon(bool white, bool notify)
        {
            _isWhite = white;

            if (notify)
            {
                OnPropertyChanged(nameof(ProtectedIcon));
            }
        }

        /// <summary>
        /// A read-only property computed from _isWhite, with no backing field, so only
        /// ChangeProtectedIcon raises its change event.
        /// </summary>
        public string ProtectedIcon
        {
            get
            {
                if (!_isWhite)
                    return grayIcon;

                return whiteIcon;
            }
        }



        public Color Color
        {
            get => color;
            set
            {
                if (value != color)
                {
                    color = value;
                    OnPropertyChanged(nameof(Color));
                }
            }
        }

        private void OnPropertyChanged(string v)
        {
            // When nothing is subscribed, the event is null and the notification is simply
            // skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(v));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
