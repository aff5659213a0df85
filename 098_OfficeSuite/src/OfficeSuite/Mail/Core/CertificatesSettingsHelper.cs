using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Common;
using OfficeSuite.Organizer.Common.Configuration;
using OfficeSuite.Organizer.Common.DataTransfer;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// The untrusted server certificates that the user let through, for this session or for good, kept in the
    /// account's settings; the certificate validator looks them up by thumbprint.
    /// </summary>
    internal class CertificatesSettingsHelper : ICertificatesSettingsHelper
    {
        private const char Separator = ';';
        private readonly IAccountSettingsService accountSettingsService;

        public CertificatesSettingsHelper(IAccountSettingsService accountSettingsService)
        {
            this.accountSettingsService = accountSettingsService;
        }

        public IList<string> GetAllowedUntrustedCertificates() =>
            Read(MailAccountSettingsDefinitions.ExcludedCertificatesSerialNumberFromValidation)
                .Concat(Read(MailAccountSettingsDefinitions.ExcludedCertificatesSerialNumberFromValidationSession))
                .Distinct()
                .ToList();

        public bool AddAllowedUntrustedCertificateSession(CertificateInfo certificate) =>
            AddAllowedUntrustedCertificatesSession(new[] { certificate.Thumbprint });

        public bool AddAllowedUntrustedCertificatePermanent(CertificateInfo certificate) =>
            AddAllowedUntrustedCertificatesPermanent(new[] { certificate.Thumbprint });

        public bool AddAllowedUntrustedCertificatesSession(IList<string> certificateThumbs) =>
            Add(MailAccountSettingsDefinitions.ExcludedCertificatesSerialNumberFromValidationSession, certificateThumbs);

        public bool AddAllowedUntrustedCertificatesPermanent(IList<string> certificateThumbs) =>
            Add(MailAccountSettingsDefinitions.ExcludedCertificatesSerialNumberFromValidation, certificateThumbs);

        private IEnumerable<string> Read(SettingDefinition<string> definition) =>
            (accountSettingsService.GetValue(definition) ?? string.Empty).Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries);

        private bool Add(SettingDefinition<string> definition, IList<string> certificateThumbs)
        {
            var thumbs = Read(definition).ToList();
            var added = (certificateThumbs ?? Array.Empty<string>()).Where(t => !string.IsNullOrEmpty(t) && !thumbs.Contains(t)).ToList();
            if (added.Count == 0)
            {
                return false;
            }

            accountSettingsService.SetValue(definition, string.Join(Separator.ToString(), thumbs.Concat(added)));
            return true;
        }
    }
}
