/*
 * View model of the rate-us dialog. The constructor picks the two target URLs in the background
 * according to deployment and channel. OnDialogOpened records which flow triggered the dialog and
 * reports it as shown. A positive or negative click opens the matching URL through the shell,
 * postpones the next prompt by a configured number of days, and closes the dialog. Closing without
 * a click reports a dismissal, optionally records the app version as one not to prompt again, and
 * postpones by the close delay. SaveSettings also resets the opened, saved and converted document
 * counters to zero.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Windows;
using MiraLor;
using MiraLor.BrivoVia;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using PDFCommon;
using PDFCommon.Settings;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.TagManager.Configurations;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using System.Linq;
using Windows.ApplicationModel.Store;
using QuareFen.Configuration.LocalStorageSettings;
using static MiraLor.BrivoVia.BrivoVia;
using QuareFen.Utils;

namespace PDFEditorApp.ViewModels;

internal class RateUsDialogViewModel : DialogAware
{
    private readonly RateUsConfiguration rateUsConfiguration;
    private readonly IDeploymentContext deploymentContext;
    private readonly IGA4Analytics ga4Analytics;
    private readonly IApplicationSettingsRepository applicationSettingsRepository;
    private readonly MiraLor.BrivoVia.BrivoVia brivoVia;

    /// <summary>
    /// Set in OnDialogOpened and shared by every later analytics call.
    /// </summary>
    PopupShownUserFlowData userFlowData;
    private string rateUsPositiveUrl;
    private string rateUsNegativeUrl;
    /// <summary>
    /// Marks that a rate button was used; OnDialogClosed then skips the dismissal handling.
    /// </summary>
    private bool rateClicked = false;

    public RateUsDialogViewModel(IRateUsConfigProvider rateUsConfigProvider, IDeploymentContext deploymentContext,
        MiraLor.BrivoVia.BrivoVia brivoVia, ILogger logger, IGA4Analytics ga4Analytics, IApplicationSettingsRepository applicationSettingsRepository)
    {
        this.deploymentContext = deploymentContext;
        this.brivoVia = brivoVia;
        this.ga4Analytics = ga4Analytics;
        this.applicationSettingsRepository = applicationSettingsRepository;
        rateUsConfiguration = rateUsConfigProvider.GetRateUsConfiguration();

        RateUsPositiveCommand = new DelegateCommand(RateUsPositive);
        RateUsNegativeCommand = new DelegateCommand(RateUsNegative);

        // The URL task runs without being awaited, and Forget is given the logger.
        InitializeUrls().Forget(logger);
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        // A direct cast, so parameters of any other type throw InvalidCastException.
        RateUsParameters rateUsParams = (RateUsParameters)parameters;
        string parentFlow = rateUsParams.TriggeredBy;
        userFlowData = new
            PopupShownUserFlowData
            (parentFlow,
             "HappyFlowsEngagementDialog", brivoVia.ApplicationMode);
        ga4Analytics.TrackPopupShown(userFlowData);
    }

    private async Task InitializeUrls()
    {
        // Store deployments review through the store link, which uses the last segment of
        // CurrentApp.LinkUri as the product id.
        if (deploymentContext.DeploymentType.IsMicrosoftStore())
        {
            rateUsPositiveUrl = string.Format("ms-windows-store://review/?ProductId={0}",
                CurrentApp.LinkUri.Segments.Last());
            rateUsNegativeUrl = rateUsConfiguration.RateUsNegativeUrlUwp;
        }
        else if (string.Equals(brivoVia.ChannelProduct.Channel, "amazon", System.StringComparison.InvariantCultureIgnoreCase))
        {
            // The channel name matches case-insensitively, and the positive URL comes from the
            // channel product itself.
            rateUsPositiveUrl = brivoVia.ChannelProduct.RateProductUrl;
            rateUsNegativeUrl = rateUsConfiguration.RateUsNegativeUrlAmazon;
        }
        else
        {
            rateUsPositiveUrl = rateUsConfiguration.RateUsPositiveAnonymousUrlWpf;
            rateUsNegativeUrl = rateUsConfiguration.RateUsNegativeUrlWpf;

            // Signed-in users get a review invitation link fetched from brivoVia, which replaces
            // the anonymous URL only once the await completes.
            if (brivoVia.CurrentUser.IsLogged)
            {
                rateUsPositiveUrl = await brivoVia.GetTrustpilotReviewInvitationLink();
            }
        }
    }

    public ICommand RateUsPositiveCommand { get; }

    private void RateUsPositive()
    {
        ga4Analytics.TrackPopupClicked(userFlowData, "Yes");
        RateUs(rateUsPositiveUrl, rateUsConfiguration.DoNotShowAfterPositiveRateDays);

    }

    public ICommand RateUsNegativeCommand { get; }

    private void RateUsNegative()
    {
        ga4Analytics.TrackPopupClicked(userFlowData, "No");
        RateUs(rateUsNegativeUrl, rateUsConfiguration.DoNotShowAfterNegativeRateDays);
    }

    private void RateUs(string url, int doNotShowDays)
    {
        // UseShellExecute lets the system open the URL with its default handler.
        Process.Start(new ProcessStartInfo
        {
            FileName = url,
            UseShellExecute = true
        });
        rateClicked = true;

        SaveSettings(doNotShowDays);
        // Settings are saved before the close request.
        RaiseRequestClose(null);
    }

    public bool DoNotShowAgain { get; set; }

    public override void OnDialogClosed()
    {
        if (!rateClicked)
        {
            // An empty parameter is sent when DoNotShowAgain is off.
            string parameter = string.Empty;
            if (DoNotShowAgain)
            {
                applicationSettingsRepository.Write((IPdfExtraRateUsSettings settings) =>
                {
                    // Stores the current app version as the version not to prompt again.
                    settings.DoNotShowVersion = ApplicationVersion.GetApplicationVersion();
                });
                parameter = "DoNotShowAgain";
            }
            ga4Analytics.TrackPopupClicked(userFlowData, "Dismiss", parameter);
            SaveSettings(rateUsConfiguration.DoNotShowAfterCloseDays);
        }
    }

    private void SaveSettings(int doNotShowDays)
    {
        applicationSettingsRepository.Write((IPdfExtraRateUsSettings settings) =>
        {
            // Example: with doNotShowDays 30, the prompt is held back until 30 days after the
            // current UTC time, and the counters restart from zero at the same time.
            settings.DoNotShowBeforeDate = System.DateTime.UtcNow.AddDays(doNotShowDays);
            settings.OpenedDocuments = 0;
            settings.SavedDocuments = 0;
            settings.ConvertedDocuments = 0;
        });
    }
}
