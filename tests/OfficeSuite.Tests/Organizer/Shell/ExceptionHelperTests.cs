using System;
using System.Collections.Generic;
using MailKit.Security;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Shell
{
    /// <summary>
    /// The status bars' exception handling (IExceptionHelper, as 005's registration gives it): which failures are
    /// handled, which count as success, and which are rethrown.
    /// </summary>
    public class ExceptionHelperTests
    {
        private readonly StorageFixture.RecordingLogger logger = new StorageFixture.RecordingLogger();
        private readonly List<string> reported = new List<string>();

        private ExceptionHelper Helper() => new ExceptionHelper(logger, null);

        [Fact]
        public void A_handled_failure_is_reported_and_fails_while_a_cancellation_treated_as_success_succeeds_unreported()
        {
            Assert.False(Helper().HandleExceptions(() => throw new InvalidOperationException("broken"), (e, op) => reported.Add(op + ": " + e.Message), "sync"));
            Assert.True(Helper().HandleExceptions(() => throw new OperationCanceledException(), (e, op) => reported.Add(op), "cancel",
                treatAsSuccess: new[] { ExceptionType.OperationCancelled }));

            Assert.Equal(new[] { "sync: broken" }, reported);
            Assert.Contains("Exception: broken", logger.Entries);
        }

        [Fact]
        public void An_authentication_failure_outside_the_handled_list_is_logged_and_rethrown_unreported()
        {
            Assert.Throws<AuthenticationException>(() => Helper().HandleExceptions(() => throw new AuthenticationException("denied"),
                (e, op) => reported.Add(op), "login", handleExceptions: new[] { ExceptionType.OperationCancelled }));

            Assert.Empty(reported);
            Assert.Contains("Exception: denied", logger.Entries);
        }
    }
}
