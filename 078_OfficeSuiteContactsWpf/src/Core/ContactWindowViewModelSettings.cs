/*
 * Carries one setting for the contact edit/new window, fixed at construction: whether the contact
 * must have an email.
 */
namespace OfficeSuite.Contacts.Wpf.Core
{
    using JetBrains.Annotations;

    using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

    /// <summary>
    /// Settings for the contact edit/new modal window.
    /// </summary>
    public class ContactWindowViewModelSettings
    {
        #region Constructors

        /// <inheritdoc cref="ContactWindowViewModelSettings"/>
        public ContactWindowViewModelSettings(bool isEmailRequired)
        {
            // The get-only property is set only here, so a settings instance cannot change once it
            // has been created.
            IsEmailRequired = isEmailRequired;
        }

        #endregion

        #region Public Properties

        /// <inheritdoc cref="ContactViewModel.MandatoryFilter"/>
        [UsedImplicitly]
        public bool IsEmailRequired { get; }

        #endregion
    }
}
