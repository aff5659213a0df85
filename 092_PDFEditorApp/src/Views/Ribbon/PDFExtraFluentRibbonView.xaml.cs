/*
 * Ribbon view whose code-behind only builds its XAML-declared content; it keeps no state and
 * attaches no handlers in code, so its behavior comes from the markup and what that markup
 * references.
 */
using PDF;
using PDFEditorApp.ViewModels;
using PDFEditorApp.Utils;
using PDFEditorApp.Controls;
using PDFEditorApp.Views.Ribbon.Tabs;
using QuareFen.Extensions;
using MSAppUtils = MiraLor.Utils;
using Fluent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfColors = System.Windows.Media.Colors;
using MiraLor.TagManager;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;

namespace PDFEditorApp.Views.Ribbon;

/// <summary>
/// Interaction logic for PDFExtraFluentRibbonView.xaml
/// </summary>
public partial class PDFExtraFluentRibbonView 
{
    public PDFExtraFluentRibbonView()
    {
        InitializeComponent();
    }
}
