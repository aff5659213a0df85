/*
 * Base view model for a settings category that writes only its changed settings to a context and
 * reports validation success without checking until LoadAsync has been called.
 */
#nullable enable
using System.Threading;
using System.Threading.Tasks;
using Prism.Mvvm;

namespace QuareFen.Presentation.Settings
{
    public abstract class SettingsViewModelBase : BindableBase, ISettingsCategory, IAsyncLoadable
    {
        private readonly DirtySettingsTracker dirtySettingsTracker;
        private bool isLoaded;

        public abstract object Name { get; }

        protected abstract Task LoadInternal();

        public SettingsViewModelBase()
        {
            // GetType returns the derived type here, so its settings properties are found even
            // though the derived constructor has not run yet, and their values are only read
            // later.
            this.dirtySettingsTracker = new DirtySettingsTracker(this);
        }

        public Task LoadAsync(CancellationToken cancellationToken = default)
        {
            var task = LoadInternal();
            isLoaded = true;

            return task;
        }

        public void UpdateSource(object context)
        {
            foreach (var ds in dirtySettingsTracker.DirtySettings)
            {
                ds.UpdateSource(context);
            }
        }

        public Task<bool> Validate()
        {
            if (!isLoaded)
            {
                return Task.FromResult(true);
            }

            return ValidateInternal();
        }

        protected virtual Task<bool> ValidateInternal()
        {
            return Task.FromResult(true);
        }
    }
}
