using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    /// <summary>
    /// The remote-content bar of an opened message: whether the message may load remote content, when its warning shows,
    /// and what allowing the content or trusting the senders hands on.
    /// </summary>
    public class MailMessageSecurityTests
    {
        private sealed class TrustedSenders : ISecurityPolicy
        {
            public readonly HashSet<string> Addresses = new HashSet<string>();
            public readonly List<string[]> Added = new List<string[]>();

            public bool IsTrustedSender(string mailAddress) => Addresses.Contains(mailAddress);

            public Task AddTrustedSendersAsync(IEnumerable<string> mailAddresses)
            {
                Added.Add(mailAddresses.ToArray());
                return Task.CompletedTask;
            }
        }

        private static MailMessageSummary Message(ClientFlags flags, params (MailMessageSummaryAddressTypes Type, string Address)[] addresses) =>
            new MailMessageSummary
            {
                ClientFlags = flags,
                Addresses = addresses.Select(a => new MailMessageSummaryAddress { Type = a.Type, Address = a.Address }).ToList(),
            };

        [Fact]
        public void BlockedContentOfAnUntrustedSender_ShowsTheWarning_UntilTheUserAllowsItForThisMessage()
        {
            var model = new MailMessageSecurityViewModel(
                Message(ClientFlags.None, (MailMessageSummaryAddressTypes.From, "news@example.org")), new TestLogger(), new TrustedSenders());
            var raised = new List<string>();
            model.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            int policyChanges = 0;
            model.SecurityPolicyChanged += (s, e) => policyChanges++;

            Assert.False(model.CanDownloadRemoteContent);
            Assert.False(model.ShowSecurityWarning);

            model.RemoteContentBlockedCommand.Execute();
            Assert.True(model.ShowSecurityWarning);
            Assert.Contains(nameof(MailMessageSecurityViewModel.ShowSecurityWarning), raised);

            raised.Clear();
            model.AlwaysDownloadRemoteContentForThisMessageCommand.Execute();
            model.AlwaysDownloadRemoteContentForThisMessageCommand.Execute();
            Assert.True(model.CanDownloadRemoteContent);
            Assert.False(model.ShowSecurityWarning);
            Assert.Contains(nameof(MailMessageSecurityViewModel.ShowSecurityWarning), raised);
            Assert.Equal(1, policyChanges);
        }

        [Fact]
        public void TrustingTheSenders_HandsFromAndSenderOnOnce_AndTellsThePolicyChanged()
        {
            var policy = new TrustedSenders();
            var model = new MailMessageSecurityViewModel(
                Message(ClientFlags.None,
                    (MailMessageSummaryAddressTypes.From, "ann@example.org"),
                    (MailMessageSummaryAddressTypes.Sender, "ann@example.org"),
                    (MailMessageSummaryAddressTypes.Sender, "list@example.org"),
                    (MailMessageSummaryAddressTypes.To, "me@example.org")),
                new TestLogger(), policy);
            int policyChanges = 0;
            model.SecurityPolicyChanged += (s, e) => policyChanges++;

            model.AddTrustedSenderCommand.Execute();

            Assert.Equal(new[] { "ann@example.org", "list@example.org" }, Assert.Single(policy.Added));
            Assert.Equal(1, policyChanges);
        }

        [Theory]
        [InlineData(ClientFlags.DownloadRemoteContent, new string[0], true)]
        [InlineData(ClientFlags.None, new[] { "ann@example.org", "bob@example.org" }, true)]
        [InlineData(ClientFlags.None, new[] { "ann@example.org", "eve@example.org" }, false)]
        [InlineData(ClientFlags.None, new string[0], false)]
        public void RemoteContent_LoadsOnlyForAnAllowedMessage_OrWhenEverySenderIsTrusted(ClientFlags flags, string[] senders, bool loads)
        {
            var policy = new TrustedSenders();
            policy.Addresses.UnionWith(new[] { "ann@example.org", "bob@example.org" });
            var addresses = senders.Select((a, i) => (i == 0 ? MailMessageSummaryAddressTypes.From : MailMessageSummaryAddressTypes.Sender, a)).ToArray();

            var model = new MailMessageSecurityViewModel(Message(flags, addresses), new TestLogger(), policy);

            Assert.Equal(loads, model.CanDownloadRemoteContent);
        }
    }
}
