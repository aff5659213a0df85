using MiraLor.WebServices;
using Newtonsoft.Json;
using PDFEditorApp.Dialogs.MultiplePlans;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;
using Xunit;

namespace OfficeSuite.Tests.PDFEditor
{
    // The editor's plan pages show a plan as the pricing service delivers it (PdfExtraPlanInfo over the service's JSON).
    public class PlanPagesTests
    {
        private static PdfExtraPlanInfo Yearly(string price) => new PdfExtraPlanInfo(
            PdfExtraPricingPlan.yearly,
            JsonConvert.DeserializeObject<Plan>("{\"billingPeriod\":\"yearly\",\"trialPeriod\":7,\"price\":" + price + "}"),
            "pdfextra.yearly", true, null);

        [Fact]
        public void An_intro_price_shows_its_percentage_off_the_full_price_and_a_sale_the_services_discount_and_sell_price()
        {
            var intro = Yearly("{\"fullFormatted\":\"EUR 40.00\",\"sellFormatted\":\"EUR 40.00\",\"full\":40,\"introPrice\":30," +
                               "\"introPriceFormatted\":\"EUR 30.00\",\"introPriceMonthlyFormatted\":\"EUR 2.50\"," +
                               "\"monthlyFormatted\":null,\"monthlyFullFormatted\":\"EUR 3.33\",\"monthlyFull\":3.33,\"discountValue\":null,\"discountType\":null}");

            Assert.Equal("25", intro.Price.Discount);
            Assert.Equal("percent", intro.Price.DiscountType);
            Assert.Equal("EUR 30.00", intro.Price.FullPriceWithDiscount);
            Assert.Equal("EUR 2.50", intro.Price.PricePerMonthWithDiscount);
            Assert.Equal(7, intro.TrialPeriod);

            var sale = Yearly("{\"fullFormatted\":\"EUR 40.00\",\"sellFormatted\":\"EUR 32.00\",\"full\":40,\"sell\":32," +
                              "\"monthlyFormatted\":\"EUR 2.67\",\"monthlyFullFormatted\":\"EUR 3.33\",\"monthlyFull\":3.33,\"discountValue\":\"20\",\"discountType\":\"percent\"}");

            Assert.Equal("EUR 40.00", sale.Price.FullPrice);
            Assert.Equal("EUR 32.00", sale.Price.FullPriceWithDiscount);
            Assert.Equal("EUR 2.67", sale.Price.PricePerMonthWithDiscount);
            Assert.Equal("20", sale.Price.Discount);
            Assert.Equal(PdfExtraPricingPlan.yearly, sale.Id);
        }
    }
}
