/*
 * Carries price strings for a plan that are already formatted; nothing here parses or computes
 * them.
 */
namespace PDFEditorApp.Dialogs.MultiplePlans
{
    public class PdfExtraPlanPrice
    {
        /// <summary>
        /// Sets only FullPrice and, optionally, PricePerMonth; the four discount properties stay
        /// null.
        /// </summary>
        public PdfExtraPlanPrice(string fullPrice, string pricePerMonth = null)
        {
            FullPrice = fullPrice;
            PricePerMonth = pricePerMonth;
        }
        
        /// <summary>
        /// The argument order differs from the other constructor: pricePerMonth comes first here
        /// and fullPrice second.
        /// </summary>
        public PdfExtraPlanPrice(string pricePerMonth, string fullPrice, string pricePerMonthWithDiscount, string fullPriceWithDiscount, string discount, string discountType)
        {
            PricePerMonth = pricePerMonth;
            FullPrice = fullPrice;
            PricePerMonthWithDiscount = pricePerMonthWithDiscount;
            FullPriceWithDiscount = fullPriceWithDiscount;
            Discount = discount;
            DiscountType = discountType;
        }

        public string PricePerMonth { get; }

        public string FullPrice { get; }

        public string PricePerMonthWithDiscount { get; }

        public string FullPriceWithDiscount { get; }

        public string Discount { get; }

        public string DiscountType { get; }
    }
}
