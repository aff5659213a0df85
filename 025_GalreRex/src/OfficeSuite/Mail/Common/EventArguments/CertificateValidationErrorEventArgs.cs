/*
 * Event data wrapping the CertificateInfo for a certificate validation error; the constructor sets
 * it and the private setter keeps handlers from replacing it.
 */
using System;

using OfficeSuite.Mail.Common.DataTransfer;

namespace OfficeSuite.Mail.Common.EventArguments
{
    public class CertificateValidationErrorEventArgs : EventArgs
    {
        public CertificateValidationErrorEventArgs(CertificateInfo certificateInfo)
        {
            CertificateInfo = certificateInfo;
        }

        public CertificateInfo CertificateInfo { get; private set; }
    }
}
