/*
 * Main application window. It adds busy-state tracking, property-change notification and a lazily
 * built File menu to its base window. The File menu view is created once, on the first
 * CreateFileMenu or ShowFileMenuWindow call made after the content presenter exists. Showing and
 * hiding the menu then only toggle that presenter's visibility, with the view told to select or
 * deactivate. Closing the window calls Shutdown on MiraLor.EldaNix.Current. The open and
 * drag-and-drop hooks of the base window are overridden with empty bodies.
 */
using MiraLor.Controls.FileMenuWindow;
using QuareFen.Localization.Resources;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Windows;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using QuareFen;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Events;
using System.Windows.Data;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.
    /// </summary>
    public partial class MainWindow : MainWindowBase, IBusyWindow, INotifyPropertyChanged, ICommandWindow
    {
        /// <summary>
        /// Built by CreateFileMenu and then reused for the window's lifetime. It stays null until
        /// fileMenuWindowContentPresenter exists.
        /// </summary>
        private Views.FileMenuView fileMenuWindow;
        private ILogger logger;

        private bool isBusy = false;

        private MainWindow(ILogger logger, IOrganizerAnalytics analytics)
        {
            this.InitializeComponent();
            this.logger = logger;
            this.BusySwitch = new BusyCursorMonitor(this);
        }

        public MainWindow()
            : this(CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogger>(),
                   CommonServiceLocator.ServiceLocator.Current.GetInstance<IOrganizerAnalytics>())
        {
        }

        /// <summary>
        /// Null when the window's resources hold nothing under this key, or hold something that is
        /// not an IMainWindowCommands.
        /// </summary>
        public IMainWindowCommands CurrentWindowCommands =>
            this.Resources["CurrentWindowCommands"] as IMainWindowCommands;

        public IBusySwitch BusySwitch { get; }

        public bool IsBusy
        {
            get => this.isBusy;
            set
            {
                // Notifies only on a real change, so setting true twice raises PropertyChanged
                // once.
                if (this.isBusy != value)
                {
                    this.isBusy = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBusy)));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected override Size MeasureOverride(Size availableSize)
        {
            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return base.ArrangeOverride(arrangeBounds);
        }

        /// <inheritdoc/>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // This runs after the base close handling has finished.
            MiraLor.EldaNix.Current.Shutdown();
        }

        protected override void OpenExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Creates the customizable File Menu.
        /// </summary>
        public override void CreateFileMenu()
        {
            base.CreateFileMenu();

            // A built menu is never rebuilt. If the presenter from the template is missing,
            // nothing is built, and a later call tries again.
            if (this.fileMenuWindow == null && this.fileMenuWindowContentPresenter != null)
            {
                this.fileMenuWindow = new Views.FileMenuView();
                var vm = this.fileMenuWindow.ViewModel;
                if (vm != null)
                {
                    // The window's back button runs the menu's own back command.
                    this.BackButtonCommand = vm.BackCommand;
                    vm.CloseRequested += (s, args) =>
                    {
                        // A close request from the menu makes the same ShowFileMenu call that
                        // Reinitialize makes.
                        this.ShowFileMenu(false, "Open", false, null);
                    };
                }

                this.fileMenuWindow.GlobalCommands = CommonServiceLocator.ServiceLocator.Current.GetInstance<IGlobalCommands>();
                this.fileMenuWindowContentPresenter.Content = this.fileMenuWindow;

                // With no explicit source, the path resolves against the file menu view's
                // DataContext. TwoWay lets a menu selected in the view flow back to
                // SelectMenuRequest as well as the other way round.
                Binding eContidionalMultipleBinding = new Binding("SelectMenuRequest");
                eContidionalMultipleBinding.Mode = BindingMode.TwoWay;

                this.fileMenuWindow.SetBinding(
                    Views.FileMenuView.SelectedMenuProperty,
                    eContidionalMultipleBinding);
            }
        }

        /// <summary>
        /// Hides the FileMenu.
        /// </summary>
        public override void HideFileMenuWindow()
        {
            // The view is told it is deactivated before the presenter collapses. The
            // null-conditional call covers a menu that was never built.
            this.fileMenuWindow?.FileMenuDeactivated();
            // The file menu covers the window only while it is shown.
            this.fileMenuWindowContentPresenter.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// This method is called when a specific menu must be highlighted as being selected.
        /// </summary>
        public override void ShowFileMenuWindow(string selectedMenu, bool disableBackCommand = false, IFileMenuItemParameters parameters = null)
        {
            // Builds the menu on first use. If the presenter is still missing, fileMenuWindow
            // stays null and nothing is shown.
            this.CreateFileMenu();

            if (this.fileMenuWindow != null)
            {
                this.fileMenuWindowContentPresenter.Visibility = Visibility.Visible;
                this.fileMenuWindow.SelectFileMenu(selectedMenu);
            }
        }

        protected override void SetupDragDrop()
        {
        }

        /// <summary>
        /// Reinitializes the MainWindow.
        /// </summary>
        public void Reinitialize()
        {
            this.ShowFileMenu(false, "Open", false, null);
        }

        /// <summary>
        /// Gets the default file menu item. Based on this the File menu
        /// knows which selectable menu item to highlight when accessed.
        /// </summary>
        /// <returns>string menu item name.</returns>
        protected override string GetDefaultFileMenuItem()
        {
            return "Info";
        }
    }
}
