using MiraLor.Controls.Dialogs.PersonalPromo;
using OfficeSuite.TagManager.PersonalPromo;
using Xunit;

namespace OfficeSuite.Tests.TagManager
{
    /// <summary>
    /// Whether the personal promotion that the tag manager configures is offered (104's PersonalPromoAdmission
    /// over an IPersonalPromoConfigProvider, as the synchroniser's MainWindowViewModel reads it): only an
    /// enabled promotion with a discount and a code.
    /// </summary>
    public class PersonalPromoAdmissionTests
    {
        private sealed class Provider : IPersonalPromoConfigProvider
        {
            private readonly PersonalPromoConfiguration configuration;

            public Provider(PersonalPromoConfiguration configuration) => this.configuration = configuration;

            public PersonalPromoConfiguration GetPersonalPromoConfig() => configuration;
        }

        [Theory]
        [InlineData(true, "SPRING", 30, true)]
        [InlineData(false, "SPRING", 30, false)]
        [InlineData(true, "SPRING", 0, false)]
        [InlineData(true, "  ", 30, false)]
        public void APromotionIsOfferedOnlyWhenEnabledWithADiscountAndACode(bool enabled, string code, int percentage, bool offered)
        {
            var admission = new PersonalPromoAdmission(new Provider(new PersonalPromoConfiguration(enabled, code, percentage, new[] { 3 })));

            Assert.Equal(offered, admission.HasPersonalPromo);
        }
    }
}
