/*
 * Wizard page view model that asks only for a display name. The name must be non-empty, and it is
 * written into the context's mail personal data on the forward transition. The provider type is
 * copied from the context each time the page is shown and exposed to bindings.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Prism.Mvvm;
using Prism.Commands;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages
{
    public class DisplayNameOnlyPage : AccountPageViewModel
    {
        public DisplayNameOnlyPage(IWizardPageRouter<AccountWizardPage> router, AccountWizardContext context,
            ILogger logger, ILocalizationService localization, IDispatcher dispatcher, IHelpService helpService) : base(router, context, logger, localization, dispatcher, helpService)
        {
            localizationService = localization;
            // The one rule rejects a null, non-string or empty display name; whitespace-only input
            // passes.
            ValidationRules[nameof(DisplayName)] = ValidateNonEmptyString;
            RunValidation = false;
        }

        public ServerProviderType ServerProviderType { get; private set; }

        public string DisplayName
        {
            get => displayName;
            set => ValidateAndSet(ref displayName, value);
        }

        /// <summary>
        /// Lazy iterator yielding a single FieldRequired result when the value is missing or empty.
        /// </summary>
        private IEnumerable<ValidationResult> ValidateNonEmptyString(object value)
        {
            if (value is not string str || string.IsNullOrEmpty(str))
            {
                yield return new ValidationResult(OfficeStrings.FieldRequired);
            }
        }
        
        /// <summary>
        /// Always allows the transition; the stored name is whatever the property holds at that
        /// moment.
        /// </summary>
        protected override Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            context.MailPersonalData.DisplayName = DisplayName;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Only the provider type is refreshed; DisplayName is not prefilled from the context and
        /// keeps this instance's last value.
        /// </summary>
        protected internal override Task PageShownAsync(AccountWizardContext context)
        {
            ServerProviderType = context.ServerProviderType;

            return base.PageShownAsync(context);
        }

        private readonly ILocalizationService localizationService;
        private string displayName;
    }
}
