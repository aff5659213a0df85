/*
 * Backs a command that shows the libraries the application uses. On each run it asks the provider
 * for the list, renders it to HTML for the current application theme, and passes the HTML to the
 * dialog service. Nothing is cached, so a theme change shows the next time the command runs.
 */
using System.Windows.Input;
using MiraLor.DialogServices;
using QuareFen.Wpf;
using QuareFen.Wpf.Themes;
using Prism.Commands;

namespace MiraLor.Controls.FileMenuWindow.About.ViewModels;

public class LibrariesUsedViewModel
{
    private readonly ILibrariesUsedProvider _librariesUsedProvider;
    private readonly ILibrariesUsedDialogService _librariesUsedDialog;

    public LibrariesUsedViewModel(ILibrariesUsedDialogService librariesUsedDialog,
        ILibrariesUsedProvider librariesUsedProvider)
    {
        ShowLibrariesUsedCommand = new DelegateCommand(ShowLibrariesUsed);

        _librariesUsedProvider = librariesUsedProvider;
        _librariesUsedDialog = librariesUsedDialog;
    }       

    public ICommand ShowLibrariesUsedCommand { get; private set; }

    private void ShowLibrariesUsed()
    {
        string libraryDescription = LoadLibrariesDescription();
        _librariesUsedDialog.ShowLibrariesUsed(libraryDescription);
    }

    private string LoadLibrariesDescription()
    {
        return LibrariesUsedGenerator.GenerateHtml(
            _librariesUsedProvider.Provide(),
            ApplicationThemeManager.ApplicationTheme);
    }
}
