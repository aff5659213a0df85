/*
 * Holds protocol name strings as compile-time constants, grouped in one class under the
 * UriProtocols namespace. Because they are const, each value is copied into the code that
 * references it when that code is compiled.
 */
namespace MiraLor.Utils.UriProtocols
{
    public class ProtocolsConstants
    {
        public const string PdfExtraCloudProtocolName = "pdfextraprotocol";
        public const string PdfExtraProtocolName = "com.quarefen.pdfextrauwp";
        public const string DocumentsProtocolName = "officesuitedocumentsprotocol";
        public const string PdfProtocolName = "officesuitepdfprotocol";
        public const string SlidesProtocolName = "officesuiteslidesrotocol";
        public const string SheetsProtocolName = "officesuitesheetsrotocol";
        public const string MailProtocolName = "officesuitemailprotocol";
        public const string TelreZoProtocol = "telrezoprotocol";
        public const string OfficeSuiteCollaborationProtocol = "officesuitecollaborationprotocol";
    }
}
