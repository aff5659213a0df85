using System;
using System.Threading.Tasks;
using CommonServiceLocator;
using MiraLor.AppMode;
using OfficeSuite.Tests.AppMode;
using OfficeSuite.Tests.Helpers;
using QuareFen.BrivoVia;
using QuareFen.Platform;
using QuareFen.Windows;
using Unity;
using Unity.ServiceLocation;
using Xunit;
using AccountService = MiraLor.BrivoVia.BrivoVia;

namespace OfficeSuite.Tests.BrivoVia
{
    // The process's account service and the ServiceLocator are both process-wide, and Mono keeps the current user's registry
    // in files that two writers can't open at once: these tests, and those that write that registry, run alone.
    [CollectionDefinition(nameof(AccountServiceInstanceTests), DisableParallelization = true)]
    public class AccountServiceInstanceCollection
    {
    }

    [Collection(nameof(AccountServiceInstanceTests))]
    public class AccountServiceInstanceTests
    {
        [Fact]
        public async Task AtStartTheProcesssAccountServiceReadsTheDevicesPurchaseIntoTheProgramsApplicationMode()
        {
            const string premium = "{\\\"user\\\":{\\\"status\\\":\\\"yes\\\",\\\"pricingPlanName\\\":\\\"plan\\\",\\\"features\\\":{\\\"MDP-W\\\":\\\"yes\\\"}}}";
            using var server = new LocalHttpServer(request =>
                request.Contains("command=get-extended-features") ? (200, "{\"result\":\"" + premium + "\"}")
                : (200, "{\"result\":\"[]\"}"));
            ApplicationMode mode = ApplicationModeTests.Mode();
            try
            {
                AccountService service = Resolve(server, mode);

                await service.InitAsync("en", new[] { "MDP-W" });

                Assert.True(service.IsInitialized);
                Assert.False(service.CurrentUser.IsLogged);
                Assert.Same(mode, service.ApplicationMode);
                Assert.True(mode.IsPremium);
            }
            finally
            {
                ServiceLocator.SetLocatorProvider(null);
            }
        }

        internal static AccountService Resolve(LocalHttpServer server, ApplicationMode mode)
        {
            DeploymentTypeDetector.RegisterDetectAction(() => DeploymentType.Desktop);
            var container = new UnityContainer();
            container.RegisterInstance(mode);
            // As the synchroniser registers it: the container hands out the process's one account service.
            container.RegisterFactory(typeof(IBrivoViaService), _ => AccountService.Instance);
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(container));
            AccountService.Instance.ApiUrl = server.Url;
            return (AccountService)container.Resolve<IBrivoViaService>();
        }
    }
}
