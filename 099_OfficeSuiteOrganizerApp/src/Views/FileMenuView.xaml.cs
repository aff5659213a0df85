/*
 * Code-behind for the file menu. The SelectedMenu dependency property chooses which page is shown.
 * Assigning GlobalCommands creates a close command and registers it with the shared Close command,
 * so that command closes the window hosting this view. Deactivation is passed on to the
 * FileMenuViewModel held in DataContext.
 */
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Core;
using System.Windows;
using MiraLor;

namespace OfficeSuite.Organizer.App.Views
{
    public partial class FileMenuView : UserControlBase
    {
        /// <summary>
        /// Defaults to null, so no page is selected until a binding or SelectFileMenu sets one.
        /// </summary>
        public static readonly DependencyProperty SelectedMenuProperty = DependencyProperty.Register("SelectedMenu", typeof(string), typeof(FileMenuView), new PropertyMetadata(null));

        private IGlobalCommands globalCommands;

        public FileMenuView()
        {
            InitializeComponent();
        }

        public DelegateCommand CloseCommand { get; set; }

        public IGlobalCommands GlobalCommands
        {
            get => globalCommands;
            // The value must not be null, because BindGlobalCommands registers on it at once. Each
            // assignment creates and registers another CloseCommand.
            set
            {
                globalCommands = value;
                BindGlobalCommands();
            }
        }

        private void BindGlobalCommands()
        {
            CloseCommand = new DelegateCommand(OnClose);
            globalCommands.Close.RegisterCommand(CloseCommand);
        }

        /// <summary>
        /// Closes whichever window holds this view. If the view is not in a window, it does
        /// nothing.
        /// </summary>
        private void OnClose(object obj)
        {
            var window = Window.GetWindow(this);
            window?.Close();
        }

        public string SelectedMenu
        {
            get => (string)GetValue(SelectedMenuProperty);
            set => SetValue(SelectedMenuProperty, value);
        }

        public FileMenuViewModel ViewModel => DataContext as FileMenuViewModel;

        public void SelectFileMenu(string selectedMenu)
        {
            // Cleared first, so the page is activated again when it is the one already named (the binding that
            // MainWindow sets reads "Info" at once).
            SelectedMenu = null;
            SelectedMenu = selectedMenu;
        }

        /// <summary>
        /// Requires DataContext to be a FileMenuViewModel, because ViewModel yields null otherwise.
        /// </summary>
        public void FileMenuDeactivated()
        {
            ViewModel.OnFileMenuDeactivated();
        }
    }
}
