using CommonServiceLocator;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.TagManager.Providers.AIAssistant;
using QuareFen.Constants.AppInfo;
using OfficeSuite.TagManager.AIAssistant;
using Xunit;

namespace OfficeSuite.Tests.TagManager
{
    /// <summary>
    /// The PDF viewer's file menu makes its account page with the app's account-service identity and the AI assistant's
    /// configuration from the service locator.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class AccountPageConfigurationTests
    {
        [Fact]
        public void TheViewersRegistrationsGiveTheAccountPageTheDesktopAppInfoAndAIAssistantConfiguration()
        {
            using (new TempDataHome("account-page-"))
            {
                PDFViewerApp.DIConfig.DependencyConfig.Setup();

                var provider = ServiceLocator.Current.GetInstance<IAIAssistantConfigProvider>();

                Assert.Same(AIAssistantConfiguration.DefaultWpf, provider.AIAssistantConfiguration);
                Assert.Equal(BrivoViaAppInfoConstants.SideloadingDraraTor.AppId, ServiceLocator.Current.GetInstance<IAppInfo>().AppId);
            }
        }
    }
}
