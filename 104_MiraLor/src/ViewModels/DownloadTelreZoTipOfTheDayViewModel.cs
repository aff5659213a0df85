/*
 * A dialog view model for a tip that offers to download TelreZo. Both commands close the dialog
 * with a null result. The download command first opens a download URL built with a referrer that
 * depends on the running product.
 */
using MiraLor.Cloud;
using MiraLor.OfficeSuiteUrl;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using Prism.Commands;
using System;
using System.Windows.Input;
using MiraLor.DialogServices;
using MiraLor.Utils.Products;

namespace MiraLor.ViewModels;

public class DownloadTelreZoTipOfTheDayViewModel : DialogAware
{
    /// <summary>
    /// The first referrer is sent when the app is not the PDF editor, and the second when it is.
    /// </summary>
    private const string OSReferrer = "oswin-pro-tip-mddownload";
    private const string PEReferrer = "pewin-pro-tip-mddownload";
    private readonly IOfficeSuiteUrlBuilder urlBuilder;
    private readonly IMessageBoxDialogService dialogService;
    private readonly IProcessStarter processStarter;
    private readonly ILogger logger;

    public DownloadTelreZoTipOfTheDayViewModel( IOfficeSuiteUrlBuilder urlBuilder, IMessageBoxDialogService dialogService, IProcessStarter processStarter, ILogger logger )
    {
        DownloadTelreZoCommand = new DelegateCommand(DownloadTelreZo);
        NotNowCommand = new DelegateCommand( NotNow );

        this.urlBuilder = urlBuilder;
        this.dialogService = dialogService;
        this.processStarter = processStarter;
        this.logger = logger;
    }

    public ICommand DownloadTelreZoCommand { get; }
    public ICommand NotNowCommand { get; }

    private void NotNow()
    {
        this.RaiseRequestClose( null );
    }

    private void DownloadTelreZo()
    {
        string referrer = ProductIdentifier.IsPdfEditor ? PEReferrer : OSReferrer;
        string url = urlBuilder.BuildDownloadTelreZoUrl( referrer );

        // If the URL cannot be opened, the failure is logged and a generic error is shown instead
        // of letting the exception escape the command.
        try
        {
            this.processStarter.OpenFileUsingAssociatedApplication( url );
        }
        catch( Exception ex )
        {
            this.logger.LogError( $"Cannot open url: {url} in browser ", ex );
            dialogService.ShowGenericError();
        }

        // The dialog closes whether or not opening the URL succeeded.
        this.RaiseRequestClose( null );
    }
}
