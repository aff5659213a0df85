/*
 * Code-behind for the change-login dialog that only loads its XAML; its DataContext is set by
 * ChangeLoginWindowService.
 */
using QuareFen;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.Common.Utils;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for ChangeLoginWindow.xaml
    /// </summary>
    public partial class ChangeLoginWindow : DialogWindow
    {

        public ChangeLoginWindow()
        {
            InitializeComponent();
        }
    }
}
