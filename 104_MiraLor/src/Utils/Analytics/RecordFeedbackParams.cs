/*
 * Parameter keys for the nullable flags of the record-feedback event.
 */
namespace MiraLor.Utils.Analytics
{
    internal static class RecordFeedbackParams
    {
        public const string HasFile = "has_file";

        public const string HasEmail = "has_email";

        public const string SentSuccessfully = "sent_successfully";
    }
}
