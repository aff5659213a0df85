/*
 * Dialog view model whose DownloadCommand asks the URL builder for the download address and hands
 * it to the process starter to open with the associated application. An exception while opening is
 * logged together with the URL and not rethrown. Building the URL happens outside the try block,
 * so its failures are not caught here.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using Prism.Commands;
using System;
using System.Windows.Input;
using MiraLor.Cloud;
using MiraLor.OfficeSuiteUrl;

namespace MiraLor.Banderols.UI.InstallTelreZoBanderol;

public class DownloadTelreZoViewModel : DialogAware
{
    protected readonly IOfficeSuiteUrlBuilder urlBuilder;
    private readonly IProcessStarter processStarter;
    private readonly ILogger logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="DownloadTelreZoViewModel" /> class.
    /// </summary>
    public DownloadTelreZoViewModel(IOfficeSuiteUrlBuilder urlBuilder,
        IProcessStarter processStarter,
        ILogger logger)
    {
        this.urlBuilder = urlBuilder;
        this.processStarter = processStarter;
        this.logger = logger;

        DownloadCommand = new DelegateCommand(Download);
    }

    public ICommand DownloadCommand { get; }

    private void Download()
    {
        string url = urlBuilder.BuildDownloadTelreZoUrl();

        try
        {
            processStarter.OpenFileUsingAssociatedApplication(url);
        }
        catch (Exception ex)
        {
            logger.LogError($"Cannot open url: {url} in browser'", ex);
        }
    }
}
