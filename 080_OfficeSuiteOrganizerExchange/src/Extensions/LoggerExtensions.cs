/*
 * Formats and reports Exchange web service exceptions to the logger and to telemetry. Service
 * response exceptions are flattened into their error code, error details and error properties. The
 * log gets these as indented text lines, while telemetry gets them as key/value extras. Every
 * telemetry send is tagged with the protocol name, and GetSendMultiple decides for each exception
 * whether repeats are sent.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry;
using OfficeSuite.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace OfficeSuite.Organizer.Exchange.Extensions
{
    internal static class LoggerExtensions
    {
        /// <summary>
        /// Tag key and value attached to every exception sent to telemetry from this class.
        /// </summary>
        private const string ProtocolExceptionTagName = "ProtocolType";
        private const string ProtocolName = "Exchange";

        /// <summary>
        /// Logs the exception itself as an error, then its error code and response details as a
        /// separate info entry.
        /// </summary>
        public static void LogServiceResponseException(this ILogger logger, ServiceResponseException ex)
        {
            logger.LogError(ex);
            logger.LogInfo(ex.GenerateServiceErrorExceptionDetailsLog());
        }

        /// <summary>
        /// Starts with the error code, then adds a header and one line per entry for details and
        /// for properties when the response has them, indented four spaces, e.g. "ErrorCode: X",
        /// newline, "ErrorDetails:", newline, "    Key:Value".
        /// </summary>
        public static string GenerateServiceErrorExceptionDetailsLog(this ServiceResponseException ex)
        {
            StringBuilder log = new StringBuilder();

            log.Append("ErrorCode: ");
            log.Append(ex.ErrorCode);

            // Response may be null here, which the null-conditional allows for.
            if (ex.Response?.ErrorDetails != null)
            {
                // The header is written only for a non-empty collection, so an empty one adds
                // nothing.
                if (ex.Response.ErrorDetails.Any())
                {
                    log.Append(Environment.NewLine);
                    log.Append("ErrorDetails:");
                }

                foreach (KeyValuePair<string, string> errorDetail in ex.Response.ErrorDetails)
                {
                    log.Append(Environment.NewLine);
                    log.Append("    ");
                    log.Append(errorDetail.Key);
                    log.Append(":");
                    log.Append(errorDetail.Value);
                }
            }

            if (ex.Response?.ErrorProperties != null)
            {
                if (ex.Response.ErrorProperties.Any())
                {
                    log.Append(Environment.NewLine);
                    log.Append("ErrorProperties:");
                }

                foreach (PropertyDefinitionBase errorProperty in ex.Response.ErrorProperties)
                {
                    log.Append(Environment.NewLine);
                    log.Append("    ");
                    log.Append(errorProperty.ToString());
                }
            }

            return log.ToString();
        }

        /// <summary>
        /// The source defaults to the calling member's name via CallerMemberName and becomes the
        /// telemetry message; no extra error info is sent.
        /// </summary>
        public static void SendExchangeException(this ITelemetry telemetry, Exception ex, [CallerMemberName] string source = null)
        {
            Dictionary<string, string> tags = new Dictionary<string, string>
            {
                { ProtocolExceptionTagName, ProtocolName }
            };

            telemetry.SendException(
                message: source,
                exception: ex,
                errorInfo: null,
                tags: tags,
                sendMultiple: GetSendMultiple(ex));
        }

        public static void SendServiceResponseException(this ITelemetry telemetry, ServiceResponseException ex, [CallerMemberName] string source = null)
        {
            Dictionary<string, string> extras = new Dictionary<string, string>();

            Dictionary<string, string> tags = new Dictionary<string, string>
            {
                { ProtocolExceptionTagName, ProtocolName }
            };

            extras.Add("ErrorCode", ex.ErrorCode.ToString());

            if (ex.Response?.ErrorDetails != null)
            {
                foreach (KeyValuePair<string, string> errorDetail in ex.Response.ErrorDetails)
                {
                    // Each detail key gets a prefix, so it cannot collide with the ErrorCode
                    // entry.
                    extras.Add($"Response ErrorDetails: {errorDetail.Key}", errorDetail.Value);
                }
            }

            if (ex.Response?.ErrorProperties != null)
            {
                // The first property is keyed "Error Property" and later ones get their index,
                // e.g. "Error Property 1", "Error Property 2", which keeps the keys distinct.
                int errorPropertyIndex = 0;
                foreach (PropertyDefinitionBase errorProperty in ex.Response.ErrorProperties)
                {
                    extras.Add(errorPropertyIndex == 0 ? "Error Property" : $"Error Property {errorPropertyIndex}", errorProperty.ToString());
                    errorPropertyIndex++;
                }
            }

            telemetry.SendException(
                message: source,
                exception: ex,
                errorInfo: extras,
                tags: tags,
                sendMultiple: GetSendMultiple(ex));
        }

        /// <summary>
        /// Returns true except for a ServiceResponseException whose error code, cast to int, is
        /// 304.
        /// </summary>
        private static bool GetSendMultiple(Exception ex)
        {
            bool sendMultiple = true;

            // Avoid spamming Telemetry.
            if (ex is ServiceResponseException serviceEx && (int)serviceEx.ErrorCode == 304)
            {
                sendMultiple = false;
            }

            return sendMultiple;
        }
    }
}
