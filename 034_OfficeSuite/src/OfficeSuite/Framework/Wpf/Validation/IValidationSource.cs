using System.ComponentModel;

namespace OfficeSuite.Framework.Wpf.Validation
{
    /// <summary>
    /// The interface defines source of validation, which holds errors and implements <see cref="INotifyDataErrorInfo"/> interface
    /// for <see cref="ValidationRule"/> handling of source errors.
    /// </summary>
    public interface IValidationSource : INotifyDataErrorInfo, INotifyPropertyChangedInvoker
    {
        /// <summary>
        /// Raise event for errors occur in this instance.
        /// </summary>
        /// <param name="dataErrorsChangedEventArgs">Arguments for errors.</param>
        void RaiseErrorsChanged(DataErrorsChangedEventArgs dataErrorsChangedEventArgs);
    }
}
