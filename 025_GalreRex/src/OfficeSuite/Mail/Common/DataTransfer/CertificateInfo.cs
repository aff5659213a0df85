/*
 * Carries a certificate's issuer, thumbprint and serial number as plain settable strings.
 */
namespace OfficeSuite.Mail.Common.DataTransfer
{
    public class CertificateInfo
    {
        public string Issuer { get; set; }

        public string Thumbprint { get; set; }

        public string SerialNumber { get; set; }
    }
}
