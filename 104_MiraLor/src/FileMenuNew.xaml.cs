/*
 * Code-behind for the FileMenuSaveAs partial class; its constructor only builds the user interface
 * declared in the matching markup.
 */
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QuareFen.Logging;
using QuareFen.Telemetry;

namespace MiraLor;

/// <summary>
/// Interaction logic for FileMenuSaveAs.xaml
/// </summary>
public partial class FileMenuSaveAs
{
    public FileMenuSaveAs()
    {
        InitializeComponent();
    }
}
