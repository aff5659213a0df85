using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    /// <summary>
    /// The checks that the compose window runs before it sends: a blank subject, no valid recipient, or any invalid
    /// one stops the message with the notification the window shows.
    /// </summary>
    public class ComposeEmailValidatorTests
    {
        private readonly ComposeEmailValidator validator = new ComposeEmailValidator(null, null);

        [Fact]
        public void AnEmptySubjectIsTheErrorThatStopsTheMessage()
        {
            Assert.False(validator.ValidateSubject(" \t", out var notification));
            Assert.Equal(OfficeStrings.OSM_InvalidSubjectMessage, notification.Content);

            Assert.True(validator.ValidateSubject("Minutes", out notification));
            Assert.Null(notification);
        }

        [Fact]
        public void NoValidRecipientOrAnInvalidOneIsTheErrorThatStopsTheMessage()
        {
            Assert.False(validator.ValidateAllRecipients(new RecipientViewModel[0], out var notification));
            Assert.Equal(OfficeStrings.OSM_AllRecipientsAreInvalidMessage, notification.Content);

            var valid = new RecipientViewModel("anna@example.org");
            var invalid = new RecipientViewModel("anna at example");
            Assert.False(validator.ValidateAllRecipients(new[] { invalid }, out notification));
            Assert.True(validator.ValidateAllRecipients(new[] { invalid, valid }, out notification));
            Assert.Null(notification);

            Assert.False(validator.ValidateAnyInvalidRecipient(new[] { valid, invalid }, out notification));
            Assert.Equal(OfficeStrings.OSM_InvalidRecipientMessage, notification.Content);
            Assert.True(validator.ValidateAnyInvalidRecipient(new[] { valid }, out notification));
        }
    }
}
