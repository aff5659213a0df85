/*
 * Tracks whether the shared RedoRepeat command acts as redo or repeat, and exposes a tooltip built
 * from a localized title plus the command's key shortcut. The shortcut is found lazily: each
 * CanExecuteChanged of RedoRepeat rescans the main window's input bindings until one yields text.
 */
using MiraLor.ResourceManagement.ControlEnhancers;
using QuareFen.Localization.Resources;
using System.Windows.Input;

namespace MiraLor.ResourceManagement
{
    public class RedoRepeatStateManager : ViewModelBase
    {
        private RedoRepeatState _state;
        private string _cmdShortcut = string.Empty;

        public RedoRepeatStateManager()
        {
            _state = RedoRepeatState.Undefined;
            OfficeCommandsBase.RedoRepeat.CanExecuteChanged += new System.EventHandler(LoadCommandShortCut);
        }

        public RedoRepeatState State
        {
            get { return _state; }
            set
            {
                // Notifications fire only on a real change. ToolTip is raised too, because its
                // text depends on State.
                if (_state != value)
                {
                    _state = value;
                    NotifyPropertyChanged(nameof(ToolTip));
                    NotifyPropertyChanged(nameof(State));
                }
            }
        }

        /// <summary>
        /// Joins the title and the shortcut. For Undefined or any unlisted value the title is null,
        /// so the tooltip is just the shortcut text, or empty if none was found.
        /// </summary>
        public string ToolTip
        {
            get
            {
                string titleText;
                switch (State)
                {
                    case RedoRepeatState.Undefined:
                        {
                            titleText = null;
                            break;
                        }
                    case RedoRepeatState.Redo:
                        {
                            titleText = SharedStrings.ttRedo;
                            break;
                        }
                    case RedoRepeatState.Repeat:
                        {
                            titleText = SharedStrings.ttRepeat;
                            break;
                        }
                    default:
                        {
                            titleText = null;
                            break;
                        }
                }

                return titleText + CommandShortcut;
            }
        }

        public string CommandShortcut
        {
            get
            {
                return _cmdShortcut;
            }
            // Only ToolTip is notified; no change event is raised for CommandShortcut itself.
            set
            {
                if (_cmdShortcut != value)
                {
                    _cmdShortcut = value;
                    NotifyPropertyChanged(nameof(ToolTip));
                }
            }
        }

        /// <summary>
        /// Takes the first main-window binding whose command is RedoRepeat and whose gesture is a
        /// KeyGesture; a matching binding with another gesture type is passed over. With no main
        /// window or no match, the shortcut stays unchanged.
        /// </summary>
        private void LoadCommandShortCut(object o, System.EventArgs e)
        {
            if (RenriNia.Current.MainWindow != null)
            {
                foreach (InputBinding item in RenriNia.Current.MainWindow.InputBindings)
                {
                    if (item.Command != null && item.Command.Equals(OfficeCommandsBase.RedoRepeat))
                    {
                        if (item.Gesture is KeyGesture gesture)
                        {
                            CommandShortcut = TooltipEnhancersHelper.GetTooltipTitleForGesture(string.Empty, gesture);
                            break;
                        }
                    }
                }
            }
            // Unsubscribes only once a non-empty shortcut is set, so failed scans are retried on
            // later events.
            if (CommandShortcut != string.Empty)
            {
                OfficeCommandsBase.RedoRepeat.CanExecuteChanged -= new System.EventHandler(LoadCommandShortCut);
            }
        }
    }
}
