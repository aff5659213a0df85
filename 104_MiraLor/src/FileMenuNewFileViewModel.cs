using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.Controls.FileMenuWindow.FileNew;
using Prism.Mvvm;
using QuareFen.Wpf;

namespace MiraLor
{
    /// <summary>
    /// The file menu's New page (and the Home page's new-file strip): the templates of the selected
    /// template language, loaded once through the templates loader.
    /// </summary>
    public class FileMenuNewFileViewModel : BindableBase, IFileMenuHomeScreenNew, IDisposable
    {
        private readonly ITemplatesLoader templatesLoader;
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private bool templatesLoaded;
        private bool isHomeScreen;

        public FileMenuNewFileViewModel(ITemplatesLoader templatesLoader, DisplayLanguageDetails templateLanguage)
        {
            this.templatesLoader = templatesLoader;
            SelectedTemplateLanguage = templateLanguage;
            TemplatesLanguages = new ObservableCollection<DisplayLanguageDetails> { templateLanguage };
        }

        public ObservableCollection<FileMenuNewFileItemTemplates> Templates { get; } = new ObservableCollection<FileMenuNewFileItemTemplates>();

        public bool TemplatesLoaded
        {
            get => templatesLoaded;
            private set => SetProperty(ref templatesLoaded, value);
        }

        public bool IsHomeScreen
        {
            get => isHomeScreen;
            set => SetProperty(ref isHomeScreen, value);
        }

        public bool HasTemplateLanguagesInstalled => TemplatesLanguages.Count > 0;

        public ObservableCollection<DisplayLanguageDetails> TemplatesLanguages { get; }

        public DisplayLanguageDetails SelectedTemplateLanguage { get; }

        public async Task InitializeTemplatesAsync()
        {
            foreach (FileMenuNewFileItemTemplates templates in await templatesLoader.LoadTemplates(SelectedTemplateLanguage.LangCode, cancellation.Token))
            {
                Templates.Add(templates);
            }

            TemplatesLoaded = true;
        }

        /// <summary>Stops a load that is still running.</summary>
        public void Dispose()
        {
            cancellation.Cancel();
        }
    }
}
