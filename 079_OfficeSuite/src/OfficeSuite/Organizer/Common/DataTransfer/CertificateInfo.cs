/*
 * A mutable holder for a certificate's issuer, thumbprint and serial number, all as strings.
 */
namespace OfficeSuite.Organizer.Common.DataTransfer
{
    public class CertificateInfo
    {
        public string Issuer { get; set; }
        public string Thumbprint { get; set; }
        public string SerialNumber { get; set; }
    }
}
