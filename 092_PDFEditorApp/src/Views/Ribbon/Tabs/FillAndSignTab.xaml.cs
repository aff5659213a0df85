/*
 * Ribbon tab whose code-behind only loads its XAML and adds no behavior.
 */
using PDF.Controls;
using PDFCommon;
using PDFEditorApp.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace PDFEditorApp.Views.Ribbon.Tabs;

/// <summary>
/// Interaction logic for FillAndSignTab.xaml
/// </summary>
public partial class FillAndSignTab
{
    public FillAndSignTab()
    {
        InitializeComponent();
    }
}
