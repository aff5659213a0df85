/*
 * Mail composer ribbon that exposes BrowserControlsEnabled, switched by DisableMailEditorControls
 * and EnableMailEditorControls, and refills the composer's signature list each time the signatures
 * drop-down opens. The signature service and current user view model come from the constructor, or
 * from the service locator when the parameterless constructor is used. The drop-down handler uses
 * both, and it reaches the composer view model through this ribbon's DataContext.
 */
using CommonServiceLocator;
using OfficeSuite.Mail.Wpf.ViewModels.SignatureManager;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Windows;
using System.Linq;
using Fluent;

namespace OfficeSuite.Mail.Wpf.Views
{
    /// <summary>
    /// Interaction logic for MailComposerRibbonBarView.xaml
    /// </summary>
    public partial class MailComposerRibbonBarView : Ribbon
    {
        private readonly ISignatureService signatureService;
        private readonly CurrentUserViewModel currentUserViewModel;

        /// <summary>
        /// Resolves both dependencies from ServiceLocator.Current, so the locator must be
        /// configured before this ribbon is created this way.
        /// </summary>
        public MailComposerRibbonBarView() : this(
           ServiceLocator.Current.GetInstance<ISignatureService>(),
           ServiceLocator.Current.GetInstance<CurrentUserViewModel>())
        {
        }

        public MailComposerRibbonBarView(ISignatureService signatureService, CurrentUserViewModel currentUserViewModel)
        {
            InitializeComponent();

            this.signatureService = signatureService;
            this.currentUserViewModel = currentUserViewModel;
        }

        public bool BrowserControlsEnabled
        {
            get => (bool)GetValue(BrowserControlsEnabledProperty);
            set => SetValue(BrowserControlsEnabledProperty, value);
        }
        /// <summary>
        /// Defaults to false, so editor controls stay disabled until EnableMailEditorControls runs.
        /// </summary>
        public static readonly DependencyProperty BrowserControlsEnabledProperty =
            DependencyProperty.Register("BrowserControlsEnabled", typeof(bool), typeof(MailComposerRibbonBarView),
                new PropertyMetadata(false));

        public void DisableMailEditorControls()
        {
            BrowserControlsEnabled = false;
        }

        public void EnableMailEditorControls()
        {
            BrowserControlsEnabled = true;
        }

        private void SignaturesDropDownButton_DropDownOpening(object sender, System.EventArgs e)
        {
            // The lookup takes two steps: the ribbon's DataContext must be a ComposeEmailView, and
            // that view's DataContext must be a ComposeEmailViewModel; otherwise the list is left
            // untouched.
            ComposeEmailView composeEmailView = DataContext as ComposeEmailView;
            if (composeEmailView == null)
            {
                return;
            }

            var composeEmailViewModel = composeEmailView.DataContext as OfficeSuite.Mail.Wpf.ViewModels.ComposeEmailViewModel;

            if (composeEmailViewModel == null)
            {
                return;
            }

            var signatures = signatureService.GetAll().Select(x =>
                new SignatureViewModel(x.Id, x.Name, x.Type, signatureService));

            // Premium users see only signatures that are not deleted; all other users get every
            // stored signature.
            if (currentUserViewModel.IsPremium)
            {
                signatures = signatures.Where(x => !x.IsDeleted);
            }

            // Clearing before AddRange replaces the list, so reopening the drop-down does not
            // duplicate entries.
            composeEmailViewModel.Signatures.Clear();
            composeEmailViewModel.Signatures.AddRange(signatures);
            composeEmailViewModel.SignaturesCount = signatures.Count();
        }
    }
}
