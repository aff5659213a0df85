/*
 * Code-behind for the SaveAsCloudFileUserControl partial class; its constructor only builds the
 * markup-defined UI.
 */
using System.Windows.Controls;
using QuareFen.Logging;

namespace MiraLor;

/// <summary>
/// Interaction logic for SaveAsCloudFileUserControl.xaml
/// </summary>
public partial class SaveAsCloudFileUserControl
{
    #region Constructor

    public SaveAsCloudFileUserControl()
    {
        InitializeComponent();
    }

    #endregion
}
