/*
 * Main application window. Before the first load it measures and arranges at the size restored by
 * SaveRestoreWindowPositionBehavior2, so the first layout matches the saved size. The constructor
 * records a startup timing and creates the BusyCursorMonitor. IsBusy raises PropertyChanged only
 * when its value changes. CreateFileMenu builds the file menu view once and binds its selected
 * menu outward. ShowFileMenuWindow and Reinitialize open that menu on a chosen item. Closing the
 * window shuts down the application object.
 */
using QuareFen;
using OfficeSuite.Organizer.App.Views;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Windows;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MainWindowBase, IBusyWindow, INotifyPropertyChanged, ICommandWindow
    {
        /// <summary>
        /// Created on first use by CreateFileMenu and reused afterwards, so the window holds at
        /// most one file menu view.
        /// </summary>
        private FileMenuView fileMenuWindow;
        private OfficeSuite.Framework.ILogger logger;

        /// <summary>
        /// Uses the restored window size until the window is loaded for the first time
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (!this.IsLoaded)
            {
                // Replaces the space WPF offers with the saved size, so content is measured at the
                // size the window will reopen at.
                availableSize = MiraLor.Utils.AttachedBehaviors.SaveRestoreWindowPositionBehavior2.GetSizeToRestore(this);
            }
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Uses the restored window size until the window is loaded for the first time
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (!this.IsLoaded)
            {
                // Uses the same restored size as MeasureOverride, so measure and arrange agree
                // during the first layout.
                arrangeBounds = MiraLor.Utils.AttachedBehaviors.SaveRestoreWindowPositionBehavior2.GetSizeToRestore(this);
            }
            return base.ArrangeOverride(arrangeBounds);
        }
        /// <summary>
        /// Resolves the logger and analytics from the service locator, which must therefore be
        /// configured before the window is created.
        /// </summary>
        public MainWindow()
            : this(CommonServiceLocator.ServiceLocator.Current.GetInstance<Framework.ILogger>(), CommonServiceLocator.ServiceLocator.Current.GetInstance<IOrganizerAnalytics>())
        { }

        MainWindow(OfficeSuite.Framework.ILogger logger, IOrganizerAnalytics analytics)
        {
            InitializeComponent();
            this.logger = logger;
            // Records the time from process start until the window's XAML has been loaded.
            analytics.TrackTimeSinceProcessStart("MainWindowInitialized");
            // BusySwitch is get-only, so this is its one assignment.
            BusySwitch = new BusyCursorMonitor(this);
        }

        /// <summary>
        /// Returns null when the "CurrentWindowCommands" resource is missing or is not
        /// IMainWindowCommands, so callers must check for null.
        /// </summary>
        public IMainWindowCommands CurrentWindowCommands
        {
            get
            {
                if (Resources["CurrentWindowCommands"] is IMainWindowCommands commands)
                    return commands;

                return null;
            }
        }

        public IBusySwitch BusySwitch { get; }

        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                // Raises PropertyChanged only on an actual change, so setting the same value twice
                // notifies bindings once.
                if (isBusy != value)
                {
                    isBusy = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBusy)));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected override void OnClosed(EventArgs e)
        {
            // Calls the base first, then shuts down the application object, so closing the main
            // window ends the whole application.
            base.OnClosed(e);
            ((MiraLor.RenriNia)MiraLor.EldaNix.Current).Shutdown();
        }

        /// <summary>
        /// Overriding without calling the base means the base Open handling does not run for this
        /// window.
        /// </summary>
        protected override void OpenExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        public override void CreateFileMenu()
        {
            base.CreateFileMenu();
            // Builds the view only once, and only when the XAML content presenter exists;
            // otherwise fileMenuWindow stays null.
            if (fileMenuWindow == null && fileMenuWindowContentPresenter != null)
            {
                fileMenuWindow = new FileMenuView();
                fileMenuWindow.GlobalCommands = CommonServiceLocator.ServiceLocator.Current.GetInstance<IGlobalCommands>();
                fileMenuWindowContentPresenter.Content = fileMenuWindow;

                // The binding has no explicit source, so the path "SelectMenuRequest" is resolved
                // on the view's inherited DataContext. OneWayToSource pushes SelectedMenu into it
                // but never back.
                var binding = new Binding(nameof(fileMenuWindow.SelectMenuRequest));
                binding.Mode = BindingMode.OneWayToSource;
                fileMenuWindow.SetBinding(FileMenuView.SelectedMenuProperty, binding);
            }
        }

        public override void ShowFileMenuWindow(MiraLor.StartFileMenuItems? selectedMenu)
        {
            // If CreateFileMenu could not build the view, the selection below is skipped.
            CreateFileMenu();

            if (fileMenuWindow != null)
            {
                fileMenuWindow.SelectFileMenu(selectedMenu);
            }
        }

        /// <summary>
        /// Empty override, so the base drag-and-drop handlers are not registered.
        /// </summary>
        protected override void AddDragDropHandlers()
        {
        }

        public void Reinitialize()
        {
            // Reopens the file menu with the Accounts item selected.
            ShowFileMenu(false, MiraLor.StartFileMenuItems.Accounts);
        }
    }
}
