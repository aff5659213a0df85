namespace MiraLor.Controls.Dialogs.FallbackPromo
{
    /// <summary>
    /// Interface for a class that provides the FallbackPromoCloseWindow with the promo availability
    /// </summary>
    public interface IFallbackPromoAvailability
    {
        /// <summary>
        /// Returns the availability of the promo
        /// </summary>
        /// <param name="cartInApp">The cart that opens in the FallbackPromoWindow</param>
        /// <returns>True if the promo is available, false otherwise</returns>
        bool IsPromoAvailable(string cartInApp = null);
    }
}
