/*
 * Lets the user choose an application theme mode and a document theme. Each choice has a selected
 * value, a list of options and a command.
 */
using QuareFen.Wpf.Themes;

using System.Collections.Generic;
using System.Windows.Input;

namespace MiraLor.ViewModels
{
    public interface IApplicationThemeSelector
    {
        UserPreferenceThemeMode SelectedTheme { get; set; }
        ApplicationTheme SelectedDocumentTheme { get; set; }
        IEnumerable<UserPreferenceThemeMode> Themes { get; }
        IEnumerable<ApplicationTheme> DocumentThemes { get; }
        ICommand SelectThemeCommand { get; }
        ICommand SelectDocumentThemeCommand { get; }
        /// <summary>
        /// Document theme options apply only while this flag reports them available.
        /// </summary>
        bool IsDocumentThemeAvailable { get; }
    }
}
