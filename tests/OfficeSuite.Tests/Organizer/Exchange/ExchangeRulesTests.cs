using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.VCardParser.Types;
using OfficeSuite.Mail.Core.Exceptions;
using OfficeSuite.Organizer.Exchange.Helpers;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Exchange
{
    public class ExchangeRulesTests
    {
        private static ServiceRequestException RequestFailure(Exception inner) => new ServiceRequestException("The request failed.", inner);

        [Fact]
        public void Sensitivity_maps_to_the_classification_and_back()
        {
            Assert.Equal(ClassificationType.Public, Sensitivity.Personal.ToClassificationType());
            Assert.Equal(ClassificationType.None, Sensitivity.Normal.ToClassificationType());
            foreach (Sensitivity sensitivity in Enum.GetValues(typeof(Sensitivity)))
            {
                Assert.Equal(sensitivity, sensitivity.ToClassificationType().ToSensitivity());
            }
            Assert.Equal(Sensitivity.Normal, ((ClassificationType)99).ToSensitivity());
        }

        [Fact]
        public void Spooler_handles_network_failures_and_cancellations_but_not_server_errors()
        {
            Assert.True(ServiceExceptionHelper.IsSpoolerHandledException(RequestFailure(new WebException("down", WebExceptionStatus.ConnectFailure))));
            Assert.True(ServiceExceptionHelper.IsSpoolerHandledException(RequestFailure(new IOException("reset"))));
            Assert.True(ServiceExceptionHelper.IsSpoolerHandledException(new OperationCanceledException()));
            Assert.True(ServiceExceptionHelper.IsSpoolerHandledException(new CertificateValidationException(null, new Exception("untrusted"))));

            Assert.False(ServiceExceptionHelper.IsSpoolerHandledException(RequestFailure(new WebException("cancelled", WebExceptionStatus.RequestCanceled))));
            Assert.False(ServiceExceptionHelper.IsSpoolerHandledException(new ServiceResponseException((ServiceError)339, "stale")));
            Assert.False(ServiceExceptionHelper.IsSpoolerHandledException(new InvalidOperationException()));
        }

        [Fact]
        public void Certificate_failure_needs_a_trust_failure_with_an_authentication_error_inside()
        {
            var trustFailure = new WebException("trust", new AuthenticationException(), WebExceptionStatus.TrustFailure, null);
            Assert.True(ServiceExceptionHelper.IsCertificateValidationFailed(RequestFailure(trustFailure)));
            Assert.False(ServiceExceptionHelper.IsCertificateValidationFailed(RequestFailure(new WebException("trust", WebExceptionStatus.TrustFailure))));
            Assert.False(ServiceExceptionHelper.IsAuhtenticationFailed(RequestFailure(new WebException("timeout", WebExceptionStatus.Timeout))));
        }

        [Fact]
        public void Subscription_errors_are_the_invalid_and_not_found_codes()
        {
            Assert.True(ServiceExceptionHelper.IsSubscriptionError(new ServiceResponseException((ServiceError)371, "invalid")));
            Assert.True(ServiceExceptionHelper.IsSubscriptionError(new ServiceResponseException((ServiceError)104, "not found")));
            Assert.False(ServiceExceptionHelper.IsSubscriptionError(new ServiceResponseException((ServiceError)372, "out of date")));
        }

        [Fact]
        public void Crash_reports_leave_out_transient_network_noise_and_known_server_errors()
        {
            var reset = new SocketException((int)SocketError.ConnectionReset);
            Assert.True(ServiceExceptionHelper.IsIgnoredSentryException(RequestFailure(new WebException("reset", reset))));
            Assert.True(ServiceExceptionHelper.IsIgnoredSentryException(RequestFailure(new WebException("reset", new IOException("stream", reset)))));
            Assert.True(ServiceExceptionHelper.IsIgnoredSentryException(new WebException("timeout", WebExceptionStatus.Timeout)));
            Assert.True(ServiceExceptionHelper.IsIgnoredSentryException(new ServiceResponseException((ServiceError)455, "store unavailable")));

            Assert.False(ServiceExceptionHelper.IsIgnoredSentryException(RequestFailure(new WebException("refused", new SocketException((int)SocketError.ConnectionRefused)))));
            Assert.False(ServiceExceptionHelper.IsIgnoredSentryException(new ServiceResponseException((ServiceError)371, "invalid subscription")));
        }
    }
}
