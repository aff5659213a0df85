/*
 * Carries out commands that the web cart sends as JSON text. A message is either a JSON string
 * naming the action or an object with action and url properties. openPaywall runs the upgrader's
 * go-premium command with the given trigger source, openUrl opens an absolute http or https URL
 * through the shell, and any other action is logged. Empty messages are skipped, and exceptions
 * from parsing or execution are caught and logged.
 */
using System;
using System.Diagnostics;
using System.Text.Json;
using QuareFen.Logging;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;

namespace PDFEditorApp.Utils
{
    public class WebCartMessageExecutor
    {
        private readonly IUpgrader upgrader;

        public WebCartMessageExecutor(IUpgrader upgrader)
        {
            this.upgrader = upgrader;
        }

        public void ExecuteMessage(string message, TriggeredBySource triggeredBy)
        {
            if (!string.IsNullOrEmpty(message))
            {
                try
                {
                    var (action, url) = ParseMessage(message);

                    switch (action)
                    {
                        case "openPaywall":
                            upgrader.GoPremiumCommand.Execute(triggeredBy);
                            break;

                        case "openUrl":
                            // Only absolute http or https URLs reach the shell. A file: URL, a
                            // relative path, or the null url from a string-form message is logged
                            // instead.
                            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
                                (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp))
                            {
                                var psi = new ProcessStartInfo
                                {
                                    FileName = uri.AbsoluteUri,
                                    UseShellExecute = true,
                                };

                                Process.Start(psi);
                            }
                            else
                            {
                                Log.WriteError(nameof(WebCartMessageExecutor), $"Unsupported url from the webcart: {url}");
                            }

                            break;

                        default:
                            Log.WriteError(nameof(WebCartMessageExecutor), $"Unsupported action from the webcart: {action}");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteError(nameof(WebCartMessageExecutor), $"Unable to parse message:{message} from the webcart with Exception: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// For a JSON string such as "openPaywall" in quotes, ToString returns the text without
        /// quotes. An object missing either action or url falls through to the last return, so its
        /// whole JSON text becomes the action and ends in the unsupported-action log.
        /// </summary>
        private (string action, string url) ParseMessage(string message)
        {
            var command = JsonDocument.Parse(message).RootElement;

            if (command.ValueKind != JsonValueKind.String)
            {
                if (command.TryGetProperty("action", out var action) &&
                    command.TryGetProperty("url", out var url))
                {
                    return (action.ToString(), url.ToString());
                }
            }

            return (command.ToString(), null);
        }
    }
}
