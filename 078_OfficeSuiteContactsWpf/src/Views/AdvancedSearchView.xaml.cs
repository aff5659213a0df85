/*
 * Code-behind that only builds the advanced search view from its XAML through InitializeComponent
 * and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Contacts.Wpf.Views;

/// <summary>
/// Interaction logic for AdvancedSearchView.xaml
/// </summary>
public partial class AdvancedSearchView : UserControl
{
    #region Constructors

    public AdvancedSearchView()
    {
        InitializeComponent();
    }

    #endregion
}
