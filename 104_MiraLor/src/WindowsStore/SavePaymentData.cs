/*
 * Pairs a save-payment result with its payment; the constructor sets both, and neither can change
 * afterwards.
 */
using OfficeSuite.BrivoVia.Data.SavePayment;

namespace MiraLor.WindowsStore;

public class SavePaymentData
{
    public SavePaymentData(SavePaymentResult savePaymentResult, Payment payment)
    {
        SavePaymentResult = savePaymentResult;
        Payment = payment;
    }

    public SavePaymentResult SavePaymentResult { get; }

    public Payment Payment { get; }
}
