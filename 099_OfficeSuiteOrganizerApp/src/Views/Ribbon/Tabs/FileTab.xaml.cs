/*
 * File ribbon tab, a plain MenuItem whose content is defined in XAML.
 */
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.Ribbon.Tabs;

public partial class FileTab : MenuItem
{
    public FileTab()
    {
        InitializeComponent();
    }
}
