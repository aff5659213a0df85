/*
 * Passes a CertificateInfo to handlers of a certificate validation failure; the setter is private,
 * so only the constructor assigns it.
 */
using System;
using OfficeSuite.Organizer.Common.DataTransfer;

namespace OfficeSuite.Organizer.Common.EventArguments
{
    public class CertificateValidationErrorEventArgs : EventArgs
    {
        public CertificateInfo CertificateInfo { get; private set; }

        public CertificateValidationErrorEventArgs(CertificateInfo certificateInfo)
        {
            CertificateInfo = certificateInfo;
        }
    }
}
