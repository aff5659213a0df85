/*
 * Location entry for a local file: its command opens PropertyValue through the shell, and any
 * failure to start the process is ignored.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Prism.Commands;

namespace MiraLor.Controls.FileMenuWindow.Info;

public class LocalFileLocationViewModel : LocationViewModel
{
    public LocalFileLocationViewModel()
    {
        OpenLocationCommand = new DelegateCommand(OpenLocation);
    }

    public ICommand OpenLocationCommand { get; }

    private void OpenLocation()
    {
        try
        {
            Process.Start(new ProcessStartInfo { FileName = PropertyValue, UseShellExecute = true });
        }
        catch (Exception)
        {
        }
    }
}
