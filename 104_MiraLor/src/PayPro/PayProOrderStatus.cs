/*
 * PayPro order states with fixed numeric values; the thank-you handler acts only on Processed.
 */
namespace MiraLor.PayPro
{
    public enum PayProOrderStatus
    {
        Waiting = 0,
        Canceled = 1,
        Refunded = 2,
        Chargeback = 3,
        Processed = 4
    }
}
