using System.Linq;
using System.Text.Json;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.Translation;
using Xunit;

namespace OfficeSuite.Tests.BrivoVia
{
    public class AccountDataJsonTests
    {
        private const string FeaturesJson = "{\"user\":{\"status\":\"premium\",\"expires\":1767225600,\"pricingPlanName\":\"Ultimate\"," +
            "\"features\":{\"pdf-edit\":\"1\"},\"storageSize\":53687091200,\"displayNumDevices\":{\"desktop\":3,\"mobile\":2}," +
            "\"subscriptionsWithFullSlots\":[{\"id\":\"sub-7\"}],\"expiringSubscriptions\":[{\"expirationTime\":1767225600,\"inTrialPeriod\":true,\"origin\":\"store\"}]}," +
            "\"subscriptions\":[{\"originId\":\"PARTNER_TRIAL\",\"inTrial\":true,\"validFrom\":1735689600,\"validTo\":1767225600,\"features\":{\"pdf-edit\":\"1\"}}]}";

        [Fact]
        public void ExtendedFeatures_ReadFromTheServiceJsonAndWrittenBackTheSame()
        {
            ExtendedFeaturesResult result = JsonSerializer.Deserialize<ExtendedFeaturesResult>(FeaturesJson);

            Assert.Equal("Ultimate", result.UserFeatures.PricingPlanName);
            Assert.Equal(53687091200, result.UserFeatures.StorageSize);
            Assert.Equal(3, result.UserFeatures.NumDevices.Desktop);
            Assert.Equal(2, result.UserFeatures.NumDevices.Mobile);
            Assert.Equal("sub-7", result.UserFeatures.SubscriptionsWithFullSlots.Single().Id);
            Assert.True(result.UserFeatures.ExpiringSubscriptions.Single().InTrialPeriod);
            SubscriptionResult subscription = result.Subscriptions.Single();
            Assert.Equal("PARTNER_TRIAL", subscription.OriginId);
            Assert.Equal(1767225600, subscription.ValidTo);
            Assert.Equal("1", subscription.Features["pdf-edit"]);

            string written = JsonSerializer.Serialize(result);
            ExtendedFeaturesResult again = JsonSerializer.Deserialize<ExtendedFeaturesResult>(written);
            Assert.Equal(written, JsonSerializer.Serialize(again));
            Assert.Contains("\"displayNumDevices\":{\"desktop\":3,\"mobile\":2}", written);
        }

        [Fact]
        public void LenientEnums_ReadTheirWireNamesAndFallBackToTheFirstMemberOnAnythingElse()
        {
            Assert.Equal(KeyStatus.noMatchingFeatures, JsonSerializer.Deserialize<KeyStatus>("\"noMatchingFeatures\""));
            Assert.Equal(ResultCode.MismatchingTimestamp, JsonSerializer.Deserialize<ResultCode>("\"mismatchingTimestamp\""));
            Assert.Equal(ResultCode.Success, JsonSerializer.Deserialize<ResultCode>("\"notAResult\""));
            Assert.Equal(AliasStatus.yes, JsonSerializer.Deserialize<AliasStatus>("2"));
            Assert.Equal(AliasStatus.yes, JsonSerializer.Deserialize<AliasStatus>("{\"state\":[1,2]}"));
            Assert.Equal("\"noButCanLogin\"", JsonSerializer.Serialize(AliasStatus.noButCanLogin));
            Assert.Equal("\"mismatchingTimestamp\"", JsonSerializer.Serialize(ResultCode.MismatchingTimestamp));
        }

        [Fact]
        public void StrictEnums_RefuseANonStringOrUnknownValue()
        {
            Assert.Equal(FileTranslateStatus.Finished, JsonSerializer.Deserialize<FileTranslateStatus>("\"finished\""));
            Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<FileTranslateStatus>("3"));
            Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<FileTranslateStatus>("\"lost\""));
        }
    }
}
