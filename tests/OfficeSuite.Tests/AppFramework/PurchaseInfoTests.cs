using System;
using OfficeSuite.BrivoVia.Data;
using Xunit;

namespace OfficeSuite.Tests.AppFramework
{
#pragma warning disable CS0618 // PurchaseInfo is the old stored form, still read from settings
    /// <summary>
    /// The subscription state kept from the account service's answer.
    /// </summary>
    public class PurchaseInfoTests
    {
        [Fact]
        public void ActivePurchasePastItsExpiryIsExpired()
        {
            var info = new PurchaseInfo { Status = PurchaseInfoStatus.yes, Expires = DateTime.UtcNow.AddDays(-1) };

            Assert.True(info.IsExpired());
        }

        [Fact]
        public void ActivePurchaseBeforeItsExpiryIsNotExpired()
        {
            var info = new PurchaseInfo { Status = PurchaseInfoStatus.yes, Expires = DateTime.UtcNow.AddDays(1) };

            Assert.False(info.IsExpired());
        }

        [Fact]
        public void UnpaidStateIsNeverReportedExpired()
        {
            var info = new PurchaseInfo { Status = PurchaseInfoStatus.no, Expires = DateTime.UtcNow.AddDays(-1) };

            Assert.False(info.IsExpired());
        }

        [Fact]
        public void StatesDifferingOnlyInFeaturesAreNotEqual()
        {
            var first = new PurchaseInfo { Status = PurchaseInfoStatus.yes };
            var second = new PurchaseInfo { Status = PurchaseInfoStatus.yes };
            first.Features["edit"] = "yes";

            Assert.False(first.Equals(second));
            second.Features["edit"] = "yes";
            Assert.True(first.Equals(second));
        }
    }
#pragma warning restore CS0618
}
