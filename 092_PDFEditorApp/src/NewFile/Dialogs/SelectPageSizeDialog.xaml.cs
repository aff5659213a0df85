/*
 * Code-behind for the page-size dialog window; its constructor only loads the XAML markup.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Windows.Markup;
using MiraLor;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.NewFile.Dialogs;

public partial class SelectPageSizeDialog : DialogWindow, IDialogWindow
{
    public SelectPageSizeDialog()
    {
        InitializeComponent();
    }
}
