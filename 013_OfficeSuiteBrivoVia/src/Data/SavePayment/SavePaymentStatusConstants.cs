/*
 * String constants for the outcomes of saving a payment: stored, already present for this user or
 * another user, or invalid.
 */
namespace OfficeSuite.BrivoVia.Data.SavePayment;

public static class SavePaymentStatusConstants
{
	public const string OK = "ok";
	public const string PaymentAlreadyExistsForThisUser = "paymentAlreadyExistsForThisUser";
	public const string PaymentAlreadyExistsForAnotherUser = "paymentAlreadyExistsForAnotherUser";
	public const string InvalidPayment = "invalidPayment";
}
