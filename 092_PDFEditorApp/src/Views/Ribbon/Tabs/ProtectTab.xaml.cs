/*
 * Ribbon tab whose code-behind only builds its XAML-declared content; it adds no state, handlers
 * or selection logic of its own.
 */
using PDFEditorApp.ViewModels;
using PDFCommon;
using PDFEditorApp.Controls;
using MiraLor.AppMode;
using MiraLor.BrivoVia;
using MSAppUtils=MiraLor.Utils;
using QuareFen.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace PDFEditorApp.Views.Ribbon.Tabs;

    /// <summary>
    /// Interaction logic for ProtectTab.xaml
    /// </summary>
public partial class ProtectTab
{
    public ProtectTab()
    {
        InitializeComponent();
    }
}
