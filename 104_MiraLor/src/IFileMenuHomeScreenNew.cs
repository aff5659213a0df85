/*
 * Contract for the home view model. It covers template loading state, installed template languages
 * with a selected one, and a settable home-screen flag. Changes are announced through
 * INotifyPropertyChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using QuareFen.Wpf;

namespace MiraLor
{
    /// <summary>
    /// Interface for the Home View.
    /// </summary>
    public interface IFileMenuHomeScreenNew : INotifyPropertyChanged
    {
        bool TemplatesLoaded { get; }

        bool IsHomeScreen { get; set; }

        Task InitializeTemplatesAsync(); 

        bool HasTemplateLanguagesInstalled { get; }

        ObservableCollection<DisplayLanguageDetails> TemplatesLanguages { get; }

        DisplayLanguageDetails SelectedTemplateLanguage { get; }
    }
}
