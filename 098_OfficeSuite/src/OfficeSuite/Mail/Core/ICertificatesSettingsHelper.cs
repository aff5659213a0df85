/*
 * Contract for allowing untrusted certificates, either one CertificateInfo or a list of thumbprint
 * strings, each for the session or permanently, and for listing allowed ones.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.DataTransfer;

namespace OfficeSuite.Mail.Core
{
    public interface ICertificatesSettingsHelper
    {
        IList<string> GetAllowedUntrustedCertificates();

        bool AddAllowedUntrustedCertificateSession(CertificateInfo certificate);

        bool AddAllowedUntrustedCertificatePermanent(CertificateInfo certificate);

        bool AddAllowedUntrustedCertificatesSession(IList<string> certificateThumbs);

        bool AddAllowedUntrustedCertificatesPermanent(IList<string> certificateThumbs);
    }
}
