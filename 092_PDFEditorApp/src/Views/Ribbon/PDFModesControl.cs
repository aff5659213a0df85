/*
 * A UserControl whose constructor only builds the content declared in its XAML through
 * InitializeComponent; it keeps no fields and attaches no handlers in code, so what it shows and
 * does comes from the markup.
 */
using PDFEditorApp.Controls;
using PDFEditorApp.ViewModels;
using PDFCommon;
using Fluent;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.BrivoVia;
using MiraLor.TagManager;
using PDFEditorApp.Settings;
using PDFEditorApp.Utils;
using PDFEditorApp.ViewModels.FileMenu;
using MSAppUtils = MiraLor.Utils;
using System.Drawing;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Extensions;
using Prism.Commands;
using Size = System.Windows.Size;

namespace PDFEditorApp.Views.Ribbon;

/// <summary>
/// Interaction logic for PDFModesControl.xaml
/// </summary>
public partial class PDFModesControl : UserControl
{
    public PDFModesControl()
    {
        InitializeComponent();
    }
}
