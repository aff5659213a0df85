/*
 * Builds a fixed, localized list of keyboard shortcuts for display and lets the view know when to
 * close. The constructor creates the collection and fills it with name and key pairs in a set
 * order. Both button commands only set PerformClose, which raises change notification just when
 * its value actually changes.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MiraLor.Localization;
using GalreRex.Framework;
using System.Collections.ObjectModel;

namespace GalreRex.Mail.Wpf.ViewModels.FileMenu
{
	public class ShortcutsViewModel : ViewModelBase
    {
        #region Private members

        private readonly ILogger logger;
        private readonly ILocalization localization;

        #endregion

        #region C'tor

        public ShortcutsViewModel(ILogger logger, ILocalization localization)
        {
            this.logger = logger;
            this.localization = localization;

            Shortcuts = new ObservableCollection<ShortcutViewModel>();
            // Both buttons behave the same; once PerformClose is true it stays true, so a second
            // click raises no further notification.
            LeftButtonCommand = new RelayCommand(() => { PerformClose = true; });
            RightButtonCommand = new RelayCommand(() => { PerformClose = true; });
            // Must run after Shortcuts is created above, or the Add calls would have no collection
            // to fill.
            FillShortcuts();
        }
        #endregion

        #region Methods

        private void FillShortcuts()
        {
            AddShortcut(localization.Localize("OSM_ShortcutNewMail"), "Ctrl+N");
            // One localized name can map to several key combinations, for example new mail on both
            // Ctrl+N and Ctrl+Shift+M, so names repeat in the list.
            AddShortcut(localization.Localize("OSM_ShortcutNewMail"), "Ctrl+Shift+M");
            AddShortcut(localization.Localize("OSM_ShortcutSyncMail"), "F9");
            AddShortcut(localization.Localize("OSM_ShortcutGotoSearch"), "Ctrl+H");
            AddShortcut(localization.Localize("OSM_ShortcutForward"), "Ctrl+F");
            AddShortcut(localization.Localize("OSM_ShortcutSelectAll"), "Ctrl+A");
            AddShortcut(localization.Localize("OSM_ShortcutUndo"), "Ctrl+Z");
            AddShortcut(localization.Localize("OSM_ShortcutRedo"), "Ctrl+Y");
            AddShortcut(localization.Localize("OSM_ShortcutDelete"), "Del");
            AddShortcut(localization.Localize("OSM_ShortcutPermanentDelete"), "Shift+Del");
            AddShortcut(localization.Localize("OSM_ShortcutNextMail"), "Space");
            AddShortcut(localization.Localize("OSM_ShortcutSend"), "Alt+S");
            AddShortcut(localization.Localize("OSM_ShortcutSend"), "Ctrl+Enter");
            AddShortcut(localization.Localize("OSM_ShortcutSaveDraft"), "Ctrl+S");

            // Key texts are plain display strings, never parsed, and the order of these calls is
            // the order shown.
            AddShortcut(localization.Localize("OSM_CtrlAndLeftShiftShortcut"), "Ctrl+Shift(left)");
            AddShortcut(localization.Localize("OSM_CtrlAndRightShiftShortcut"), "Ctrl+Shift(right)");
        }

        private void AddShortcut(string name, string shortcut)
        {
            var model = new ShortcutViewModel {Name = name, Shortcut = shortcut};
            Shortcuts.Add(model);
        }

        #endregion

        #region Commands

        public RelayCommand LeftButtonCommand { get; set; }
        public RelayCommand RightButtonCommand { get; set; }

        #endregion

        #region Properties

        private bool performClose;
        public bool PerformClose
        {
            get { return performClose; }
            set
            {
                // The guard means that, for example, setting true twice raises only one
                // PropertyChanged.
                if (value != performClose)
                {
                    performClose = value;
                    RaisePropertyChanged("PerformClose");
                }
            }
        }

        public ObservableCollection<ShortcutViewModel> Shortcuts { get; }

        #endregion
    }
}
