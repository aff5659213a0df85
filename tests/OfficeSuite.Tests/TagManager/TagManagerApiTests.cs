using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.ViewMode;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.TagManager
{
    public class TagManagerApiTests
    {
        [Fact]
        public async Task ViewModeABTest_AsksTheABContainerForTheUsersGroupAndReadsItsItem()
        {
            using var server = new LocalHttpServer(_ => (200, "{\"ViewModeSettings_WPF\":{\"abTestGroup\":\"B\",\"enableViewMode\":true,\"signInToEdit\":false}}"));
            var api = new TagManagerApi(server.Url.TrimEnd('/'));

            ViewModeJsonConfig first = await api.GetWpfViewModeGroupConfiguration(420, "BG", "organic", "2024-01-31");
            ViewModeJsonConfig second = await api.GetWpfViewModeGroupConfiguration(420, "BG", "organic", "2024-01-31");

            Assert.Equal("B", first.AbTestGroup);
            Assert.True(first.EnableViewMode);
            string request = server.Requests.First();
            Assert.StartsWith("GET /config/json?container=AB_tests&only-items=ViewModeSettings_WPF&permile=420&country=BG&referrer=organic&start_date=2024-01-31&build_number=", request);
            // The same user sends the same permile, so the service keeps him in the same group.
            Assert.Equal(request, server.Requests.Last());
            Assert.Equal(first.AbTestGroup, second.AbTestGroup);
        }

        [Fact]
        public async Task ContainerConfig_IsReadWholeFromTheContainersReply()
        {
            using var server = new LocalHttpServer(_ => (200, "{\"MaxRateDialogDisplays\":3,\"IsRateDialogEnabled\":true,\"MinimumNumberOfLaunches\":5,\"MinimumNumberOfDaysSinceFirstLaunch\":2,\"RateDialogForcedVersion\":null}"));

            var config = await new TagManagerApi(server.Url.TrimEnd('/')).GetMicrosoftStoreRateProductConfiguration();

            Assert.Equal("GET /config/json?container=RateProduct-WindowsStore ", server.Requests.Single());
            var stored = config.Convert();
            Assert.Equal(3, stored.MaxViews);
            Assert.Equal(5, stored.MinNumberOfLaunches);
            Assert.Equal(2, stored.MinNumberOfDaysSinceFirstLaunch);
            Assert.True(stored.RatingDialogEnabled);
        }
    }
}
