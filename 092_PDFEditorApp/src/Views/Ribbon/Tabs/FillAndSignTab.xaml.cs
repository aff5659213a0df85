using PDF.Controls;
using PDF.Shared;
using PDFCommon;
using PDFCommon.Annotations.Resources;
using PDFControls.Annotations.Ink;
using PDFEditorApp.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using PDFCore.Resources;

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
