/*
 * Decides whether remote content in one message may be downloaded and whether a warning should be
 * shown. The starting permission comes from the message's client flags or from all of its senders
 * being trusted. Three commands then mark content as blocked, allow download for this message, or
 * add the senders to the security policy. ShowSecurityWarning is recomputed from HasBlockedContent
 * and CanDownloadRemoteContent, and SecurityPolicyChanged tells listeners when the permission or
 * the trusted senders change.
 */
using OfficeSuite.CalculatedProperties;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Linq;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailMessageSecurityViewModel : BindableBase
    {
        private readonly PropertyHelper property;
        private readonly MailMessageSummary message;
        private readonly ILogger logger;
        private readonly ISecurityPolicy securityPolicy;

        public DelegateCommand AddTrustedSenderCommand { get; set; }
        public DelegateCommand AlwaysDownloadRemoteContentForThisMessageCommand { get; set; }
        public DelegateCommand RemoteContentBlockedCommand { get; set; }

        public event EventHandler<EventArgs> SecurityPolicyChanged;

        public MailMessageSecurityViewModel(
            MailMessageSummary message,
            ILogger logger,
            ISecurityPolicy securityPolicy)
        {
            this.property = new(OnPropertyChanged);
            this.message = message;
            this.logger = logger;
            {
                this.securityPolicy = securityPolicy;
                this.CanDownloadRemoteContent = this.message.ClientFlags.HasFlag(ClientFlags.DownloadRemoteContent) || this.IsFromTrustedSender(this.message);

                AddTrustedSenderCommand = new(OnAddTrustedSenderCommandExecuted);
                AlwaysDownloadRemoteContentForThisMessageCommand = new(OnAlwaysDownloadRemoteContentForThisMessageCommandExecuted) { IsActive = true };
                RemoteContentBlockedCommand = new(OnRemoteContentBlockedCommandExecuted);
            }
        }

        private void OnRemoteContentBlockedCommandExecuted()
        {
            HasBlockedContent = true;
        }

        private void OnAlwaysDownloadRemoteContentForThisMessageCommandExecuted()
        {
            // The event fires only on the first switch to allowed; executing the command again
            // does nothing.
            if (!CanDownloadRemoteContent)
            {
                CanDownloadRemoteContent = true;
                SecurityPolicyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private async void OnAddTrustedSenderCommandExecuted()
        {
            try
            {
                // Addresses from From and Sender are merged and de-duplicated, so a sender listed
                // in both is added once.
                var senders = message.From.Union(message.Sender).Select(s => s.Address).Distinct().ToArray();
                await securityPolicy.AddTrustedSendersAsync(senders);
            }
            catch (Exception ex)
            {
                // A failed add is logged, and SecurityPolicyChanged is still raised afterwards.
                logger.LogError(ex);
            }
            SecurityPolicyChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool IsFromTrustedSender(MailMessageSummary message)
        {
            var senders = message.From.Union(message.Sender);
            // A message with no From or Sender entries counts as untrusted; otherwise every
            // address must be trusted, and one untrusted address is enough to return false.
            return senders.Any() && !senders.Any(s => !securityPolicy.IsTrustedSender(s.Address));
        }

        public bool HasBlockedContent { get => this.property.Get<bool>(false); set => this.property.Set<bool>(value); }

        public bool CanDownloadRemoteContent { get => this.property.Get<bool>(false); set => this.property.Set<bool>(value); }

        /// <summary>
        /// Example: content blocked and download not allowed gives true; executing
        /// AlwaysDownloadRemoteContentForThisMessageCommand then makes it false.
        /// </summary>
        public bool ShowSecurityWarning { get => this.property.Calculated<bool>(() => HasBlockedContent && !CanDownloadRemoteContent); }
    }
}
