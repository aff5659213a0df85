using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Organizer.Wpf.Services;

/// <summary>
/// The senders whose messages load their remote content without asking, kept in the application
/// settings; addresses compare without regard to case.
/// </summary>
internal class SecurityPolicy(IApplicationSettingsService applicationSettingsService) : ISecurityPolicy
{
    private static readonly SettingDefinition<string> TrustedSenders = new("trusted_senders", string.Empty);

    private readonly object sync = new();

    public bool IsTrustedSender(string mailAddress)
    {
        return !string.IsNullOrEmpty(mailAddress) && ReadTrustedSenders().Contains(mailAddress, StringComparer.OrdinalIgnoreCase);
    }

    public Task AddTrustedSendersAsync(IEnumerable<string> mailAddresses)
    {
        lock (sync)
        {
            List<string> senders = ReadTrustedSenders();
            foreach (string address in mailAddresses.Where(a => !string.IsNullOrEmpty(a)))
            {
                if (!senders.Contains(address, StringComparer.OrdinalIgnoreCase))
                {
                    senders.Add(address);
                }
            }

            applicationSettingsService.SetValue(TrustedSenders, ((SingleColumnStringCollection)senders).SerializedValue);
        }

        return Task.CompletedTask;
    }

    private List<string> ReadTrustedSenders()
    {
        var collection = new SingleColumnStringCollection { SerializedValue = applicationSettingsService.GetValue(TrustedSenders) };
        return collection.ToList();
    }
}
