/*
 * Code-behind for a file menu content control. The constructor attaches
 * SelectionFileMenuListBoxBehavior to the MenuItems list. A mouse handler passes the chosen place
 * to whichever Open or Save As view model backs the list that raised it.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.Utils.AttachedBehaviors;

namespace MiraLor
{
    public partial class FileMenuControl : ContentControl
    {
        public FileMenuControl()
        {
            InitializeComponent();
            Interaction.GetBehaviors(MenuItems).Add(new SelectionFileMenuListBoxBehavior());
        }

        public bool IsHomeScreenStyleEnabled { get; set; } = true;

        /// <summary>A place chosen on the Open or Save As page runs (browse, the drive, the recent ones).</summary>
        private void OnPlaceChosen(object sender, MouseButtonEventArgs e)
        {
            // The direct cast needs the handler to be attached to a ListBox. Open view models take
            // the selected index and Save As view models take the selected item through their
            // command. Any other DataContext is ignored.
            var places = (ListBox)sender;
            if (places.DataContext is FileMenuOpenViewModel open)
            {
                open.SelectOption(places.SelectedIndex);
            }
            else if (places.DataContext is SaveAsOptionVisitorViewModel saveAs)
            {
                saveAs.SelectOptionCommand.Execute(places.SelectedItem);
            }
        }
    }
}
