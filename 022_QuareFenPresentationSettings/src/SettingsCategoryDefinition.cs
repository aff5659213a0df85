#nullable enable
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Presentation.Settings
{
    /// <summary>
    /// A category of a settings dialog and its page, which is created and loaded the first time
    /// the category is shown; ViewModel is announced once the page is loaded, so that a window showing the selected
    /// category's ViewModel shows the page that its first activation creates.
    /// </summary>
    public class SettingsCategoryDefinition<T> : INotifyPropertyChanged
    {
        private readonly Func<ISettingsPageViewModel> viewModelFactory;
        private Task? loadTask;

        public SettingsCategoryDefinition(T name, Func<ISettingsPageViewModel> viewModelFactory)
        {
            Name = name;
            this.viewModelFactory = viewModelFactory;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public T Name { get; }

        public ISettingsPageViewModel? ViewModel { get; private set; }

        public bool IsViewModelCreated => ViewModel != null;

        public async Task ActivateAsync(CancellationToken cancellationToken)
        {
            if (ViewModel == null)
            {
                ViewModel = viewModelFactory();
                loadTask = ViewModel.LoadAsync(cancellationToken);
                await loadTask;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ViewModel)));
            }

            await loadTask!;
            await ViewModel.ActivateAsync(cancellationToken);
        }

        public Task DeactivateAsync(CancellationToken cancellationToken)
        {
            return ViewModel?.DeactivateAsync(cancellationToken) ?? Task.CompletedTask;
        }
    }
}
