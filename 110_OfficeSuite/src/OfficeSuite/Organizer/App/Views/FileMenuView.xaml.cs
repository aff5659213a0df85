/*
 * Code-behind for a file menu with a SelectedMenu dependency property that defaults to Files.
 * Assigning GlobalCommands creates a close command and registers it with the global Close command,
 * so invoking that command closes the window hosting this view.
 */
using System.Windows;
using MiraLor;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.App.Views
{
    public partial class FileMenuView : UserControlBase
    {
        private IGlobalCommands globalCommands;
        public static readonly DependencyProperty SelectedMenuProperty = DependencyProperty.Register("SelectedMenu", typeof(StartFileMenuItems), typeof(FileMenuView), new PropertyMetadata(StartFileMenuItems.Files));

        public FileMenuView()
        {
            InitializeComponent();
        }

        public DelegateCommand CloseCommand { get; set; }

        public IGlobalCommands GlobalCommands
        {
            get => globalCommands;
            // Each assignment creates and registers a new CloseCommand from the value just stored.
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

        private void OnClose(object obj)
        {
            Window window = Window.GetWindow(this);
            // GetWindow returns null when the view isn't hosted in a window, and then nothing is
            // closed.
            if (window != null)
            {
                window.Close();
            }
        }

        public StartFileMenuItems SelectedMenu
        {
            get { return (StartFileMenuItems)GetValue(SelectedMenuProperty); }
            set { SetValue(SelectedMenuProperty, value); }
        }

        /// <summary>
        /// A null argument leaves SelectedMenu unchanged.
        /// </summary>
        public void SelectFileMenu(StartFileMenuItems? selectedMenu)
        {
            if (selectedMenu.HasValue)
            {
                SelectedMenu = selectedMenu.Value;
            }
        }
    }
}
