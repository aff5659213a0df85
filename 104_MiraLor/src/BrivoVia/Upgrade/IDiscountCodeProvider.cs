#nullable enable

namespace MiraLor.BrivoVia.Upgrade
{
    /// <summary>
    /// A way of providing a discount code used for upgrading.
    /// </summary>
    public interface IDiscountCodeProvider
    {
        /// <summary>
        /// Gets a discount code, can be null or empty.
        /// </summary>
        string GetDiscountCode();
    }
}
