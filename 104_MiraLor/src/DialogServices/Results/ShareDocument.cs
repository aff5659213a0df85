/*
 * Ways to share a document: by email, as a zipped email, or sent as PDF.
 */
namespace MiraLor.DialogServices.Results
{
    public enum ShareDocument
    {
        Email,
        ZipAndEmail,
        SendAsPdf
    }
}
