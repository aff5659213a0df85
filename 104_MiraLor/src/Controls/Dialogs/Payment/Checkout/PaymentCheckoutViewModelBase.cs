/*
 * Provides the shared behaviour of a wizard step that shows a web checkout cart, plus a factory
 * that builds the concrete checkout view model from injected services. The view drives it through
 * exposed commands. A load failure sets IsLoadFailed, and a successful load sets IsCartLoaded and
 * clears the failure. Cancelling finishes the wizard, and a cart init failure opens a fallback URL
 * in the default browser before finishing. Redirect handling is left to subclasses, which also set
 * CartUrl and RedirectAddress through the protected setters.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using MiraLor.Cloud;
using MiraLor.DialogServices;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using QuareFen.Core.Contracts.Interfaces;
using Prism.Commands;
using System.Windows.Input;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;

namespace MiraLor.Controls.Dialogs.Payment.Checkout;

public abstract class PaymentCheckoutViewModelBase : WizardStepViewModel
{
    private readonly IStepTransition stepTransition;
    private readonly string defaultNavigateBackStep;

    protected readonly IGA4Analytics ga4Analytics;
    protected readonly ILogger logger;

    private bool isLoadFailed;
    private bool isCartLoaded;
    private string cartUrl;
    private string redirectAddress;

    protected PaymentCheckoutViewModelBase(IStepTransition stepTransition, string defaultNavigateBackStep,
        Uri loadingAnimation, IGA4Analytics ga4Analytics, ILogger logger) : base(stepTransition, defaultNavigateBackStep)
    {
        this.ga4Analytics = ga4Analytics;
        this.logger = logger;
        this.stepTransition = stepTransition;
        this.defaultNavigateBackStep = defaultNavigateBackStep;

        AnimationUri = loadingAnimation;
        CartInitFailedCommand = new DelegateCommand(CartInitFailed);
    }

    /// <summary>
    /// These getters build a new DelegateCommand on every access and have no CanExecute, so each
    /// binding read gets a fresh instance.
    /// </summary>
    public ICommand LoadFailedCommand => new DelegateCommand(LoadFailed);
    public ICommand CartLoadedCommand => new DelegateCommand(CartLoaded);
    public ICommand RedirectedCommand => new DelegateCommand<string>(Redirected);
    public ICommand CancelledPaymentCommand => new DelegateCommand(CancelledPayment);
    public ICommand CartInitFailedCommand { get; }

    public string CartUrl
    {
        get { return cartUrl; }
        protected set { SetProperty(ref cartUrl, value); }
    }

    public string RedirectAddress
    {
        get { return redirectAddress; }
        protected set { SetProperty(ref redirectAddress, value); }
    }

    public bool IsLoadFailed
    {
        get { return isLoadFailed; }
        set { SetProperty(ref isLoadFailed, value); }
    }

    public bool IsCartLoaded
    {
        get { return isCartLoaded; }
        protected set { SetProperty(ref isCartLoaded, value); }
    }

    public Uri AnimationUri { get; }

    protected abstract void Redirected(string url);

    /// <summary>
    /// By default the fallback is just CartUrl; subclasses may override it to compute another
    /// address asynchronously.
    /// </summary>
    protected virtual Task<string> GetWebCartFallbackUrl()
    {
        return Task.FromResult(CartUrl);
    }

    private void LoadFailed()
    {
        IsLoadFailed = true;
    }

    /// <summary>
    /// A successful load clears any earlier failure flag, so a load that succeeds after a failure
    /// hides the error state.
    /// </summary>
    private void CartLoaded()
    {
        IsCartLoaded = true;
        IsLoadFailed = false;
    }

    private void CancelledPayment()
    {
        stepTransition.Finish();
    }

    /// <summary>
    /// The external browser is tried only when CartUrl has been set; in every case the wizard is
    /// finished afterwards, even when opening fails.
    /// </summary>
    private async void CartInitFailed()
    {
        if (CartUrl is not null)
        {
            try
            {
                string fallbackUrl = await GetWebCartFallbackUrl();
                // UseShellExecute = true makes Process.Start hand the URL to the shell, which
                // opens it with the default handler instead of treating it as an executable path.
                ProcessStartInfo ps = new(fallbackUrl)
                {
                    UseShellExecute = true
                };
                logger.LogInfo($"Fallback Cart URL: {fallbackUrl}");
                Process.Start(ps);
            }
            catch
            {
                // Any exception from the overridden fallback lookup or from Process.Start is
                // logged and swallowed, so the step still finishes below.
                logger.LogInfo("Failed to open the Cart in an external browser.");
            }
        }

        stepTransition.Finish();
    }
}

/// <summary>
/// Holds the services that the checkout view model needs, so callers supply only per-flow values:
/// the step transition, back step, cart parameters, analytics flow data, A/B test group and
/// animation.
/// </summary>
public class PaymentCheckoutVMFactory
{
    private readonly IGA4Analytics ga4Analytics;
    private readonly ICartLinksConfigProvider cartLinksConfigProvider;
    private readonly ICheckoutService checkoutService;
    private readonly IBrivoViaService brivoViaService;
    private readonly IWebUrlBuilder webUrlBuilder;
    private readonly IActivateKeyDialogService dialogService;
    private readonly ILogger logger;
    private readonly IDeviceIdService deviceIdService;

    public PaymentCheckoutVMFactory(IGA4Analytics ga4Analytics, ICartLinksConfigProvider cartLinksConfigProvider,
        ICheckoutService checkoutService, IBrivoViaService brivoViaService, IWebUrlBuilder webUrlBuilder,
        IActivateKeyDialogService dialogService, ILogger logger, IDeviceIdService deviceIdService)
    {
        this.ga4Analytics = ga4Analytics;
        this.cartLinksConfigProvider = cartLinksConfigProvider;
        this.checkoutService = checkoutService;
        this.brivoViaService = brivoViaService;
        this.webUrlBuilder = webUrlBuilder;
        this.dialogService = dialogService;
        this.logger = logger;
        this.deviceIdService = deviceIdService;
    }

    /// <summary>
    /// Each call builds a new view model, and the injected services are shared by every instance
    /// this factory creates.
    /// </summary>
    public PaymentCheckoutViewModel Create(IStepTransition stepTransition, string defaultNavigateBackStep,
        CartParams cartParams, GA4UserFlowData userFlowData, string abTestGroup, Uri animationUri)
    {
        return new PaymentCheckoutViewModel(stepTransition, defaultNavigateBackStep, ga4Analytics, cartParams,
            userFlowData, animationUri, checkoutService, cartLinksConfigProvider, brivoViaService, webUrlBuilder,
            dialogService, abTestGroup, logger, deviceIdService);
    }
}
