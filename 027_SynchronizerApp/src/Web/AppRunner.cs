/*
 * Opens web pages and local paths for the application. The web methods first ask the URL builder
 * for an address, using the account and token of brivoViaService's current user, or
 * caller-supplied ones for upgrades. They then hand the result to the process starter, which opens
 * it with the associated application. Local paths go straight to the process starter, and the help
 * center is opened by its own service.
 */
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using MiraLor.Help;
using SynchronizerApp.ViewModels;

namespace SynchronizerApp.Web;

public class AppRunner
{
    private readonly ISynchronizerUrlBuilder urlBuilder;
    private readonly IBrivoViaService brivoViaService;
    private readonly AsyncProcessStarter processStarter;
    private readonly HelpCenter helpCenter;
    private readonly IDeviceIdService deviceIdService;

    public AppRunner(ISynchronizerUrlBuilder urlBuilder,
                     IBrivoViaService brivoViaService,
                     AsyncProcessStarter processStarter,
                     HelpCenter helpCenter,
                     IDeviceIdService deviceIdService)
    {
        this.urlBuilder = urlBuilder;
        this.brivoViaService = brivoViaService;
        this.processStarter = processStarter;
        this.helpCenter = helpCenter;
        this.deviceIdService = deviceIdService;
    }
    
    public async Task OpenUpgradeUrl(string account, string token, string label, CancellationToken ct = default)
    {
        // The upgrade URL also carries this machine's device id, which is read synchronously
        // before the URL builder is awaited.
        var url = await urlBuilder.BuildUpgradeUrl(account, token, label, deviceIdService.GetDeviceId(), ct);

        await processStarter.OpenFileUsingAssociatedApplication(url);
    }

    public async Task OpenWebDriveUrl(CancellationToken ct = default)
    {
        // User is read on each call, so the URL uses whatever account and token the service holds
        // at that moment.
        var url = await urlBuilder.BuildOpenWebDriveUrl(brivoViaService.User.Account, brivoViaService.User.Token, ct);
        await processStarter.OpenFileUsingAssociatedApplication(url);
    }

    public async Task OpenWebBinUrl(CancellationToken ct = default)
    {
        var url = await urlBuilder.BuildOpenWebDriveBinUrl(brivoViaService.User.Account, brivoViaService.User.Token, ct);
        await processStarter.OpenFileUsingAssociatedApplication(url);
    }

    public Task OpenPath(string fileName)
    {
        return processStarter.OpenFileUsingAssociatedApplication(fileName);
    }
    
    /// <summary>
    /// Path.Combine joins the parts, so "C:\Sync" and "a.txt" give "C:\Sync\a.txt"; if name is
    /// itself rooted, the result is name alone.
    /// </summary>
    public Task OpenPath(string directory, string name)
    {
        return processStarter.OpenFileUsingAssociatedApplication(System.IO.Path.Combine(directory, name));
    }

    public async Task OpenManageAccountUrl(CancellationToken ct = default)
    {
        var url = await urlBuilder.BuildManageAccountUrl(brivoViaService.User.Account, brivoViaService.User.Token, ct);

        // Unlike the other web methods, this one starts the URL with Process.Start and shell
        // execute, which opens it in the default handler. The returned process is not kept.
        Process.Start(new ProcessStartInfo 
        {
            FileName        = url,
            UseShellExecute = true
        });
    }

    public async Task OpenHelpCenterUrl()
    {
        await helpCenter.Open();
    }
}
