/*
 * Reports a failed certificate check: the certificate details stay in a property, the cause
 * becomes the inner exception, and the message is left empty.
 */
using OfficeSuite.Organizer.Common.DataTransfer;

namespace OfficeSuite.Mail.Core.Exceptions
{
    public class CertificateValidationException : Exception
    {
        public CertificateInfo CertificateInfo { get; private set; }
        public CertificateValidationException(CertificateInfo certInfo, Exception ex) : base(string.Empty, ex)
        {
            CertificateInfo = certInfo;
        }
    }
}
