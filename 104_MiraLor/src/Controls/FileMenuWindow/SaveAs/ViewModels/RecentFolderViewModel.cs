/*
 * Holds one recent folder's path, display name and date as plain auto-properties that raise no
 * change notifications.
 */
using Prism.Mvvm;
using System;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;


public class RecentFolderViewModel : BindableBase
{
    public string Path { get; set; }
    public string Name { get; set; }
    public DateTime Date { get; set; }
}
