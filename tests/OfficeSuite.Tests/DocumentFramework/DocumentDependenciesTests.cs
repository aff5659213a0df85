using CommonServiceLocator;
using MiraLor.Cloud;
using OfficeSuite.BrivoVia.Contracts;
using QuareFen.BrivoVia;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// The window makes its document from DocumentViewModelDependencies, which the service locator builds: its web
    /// addresses builder (the cart, paywall and drive links) takes the account service's API.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class DocumentDependenciesTests
    {
        [Fact]
        public void TheWordProcessorsRegistrationsGiveTheDocumentsWebAddressesTheAccountServicesApi()
        {
            using (new TempDataHome("document-"))
            {
                WordApp.DIConfig.DependencyConfig.Setup();
                var locator = ServiceLocator.Current;

                Assert.IsType<WebUrlBuilder>(locator.GetInstance<IWebUrlBuilder>());
                Assert.Same(locator.GetInstance<IBrivoViaService>().Api, locator.GetInstance<IBrivoVia>());
            }
        }
    }
}
