/*
 * Provides a base for settings pages that validate their input. Each instance owns a Validation
 * object built around itself and exposes that object's state to WPF through INotifyDataErrorInfo.
 * Validation calls back into the page through explicit interface members: IPropertySetter sets
 * properties with change notification, and IValidationSource.RaiseErrorsChanged fires
 * ErrorsChanged. Subclasses must supply LoadAsync and UpdateSourceAsync, while activation and
 * deactivation default to completed tasks.
 */
using System.Collections;
using System.ComponentModel;
using Prism.Mvvm;
using System.Threading;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Organizer.Wpf.Validation;
using QuareFen.Presentation.Settings;

namespace OfficeSuite.Organizer.App.ViewModels
{
    using Validation = OfficeSuite.Organizer.Wpf.Validation.Validation;

    public abstract class ValidationSettingsViewModelBase : BindableBase, ISettingsPageViewModel, IValidationSource, IPropertySetter
    {
        bool isEnabled = true;

        public ValidationSettingsViewModelBase()
        {
            // Passing this gives Validation access to the page through the interfaces implemented
            // below.
            Validation = new Validation(this);
        }

        public virtual Task<bool> ValidateAsync(CancellationToken cancellationToken)
        {
            // Validation.Validate runs synchronously, and its result is wrapped so it fits the
            // async ISettingsPageViewModel contract.
            return Task.FromResult(Validation.Validate());
        }

        protected Validation Validation { get; }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public abstract Task UpdateSourceAsync(object context, CancellationToken cancellationToken);

        public virtual Task ActivateAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        public virtual Task DeactivateAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        #region INotifyDataErrorInfo 

        public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

        bool INotifyDataErrorInfo.HasErrors => Validation.HasErrors;

        IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName) => Validation.GetErrors(propertyName);

        #endregion

        /// <summary>
        /// These explicit implementations expose BindableBase's protected SetProperty and
        /// RaisePropertyChanged to code that holds the page through the interface.
        /// </summary>
        bool IPropertySetter.SetProperty<T>(ref T storage, T value, string propertyName) =>
            SetProperty(ref storage, value, propertyName);

        void INotifyPropertyChangedInvoker.RaisePropertyChanged(string propertyName) =>
            RaisePropertyChanged(propertyName);

        public abstract Task LoadAsync(CancellationToken cancellationToken);

        #region IValidationSource

        void IValidationSource.RaiseErrorsChanged(DataErrorsChangedEventArgs dataErrorsChangedEventArgs) =>
            ErrorsChanged?.Invoke(this, dataErrorsChangedEventArgs);

        #endregion        
    }
}
