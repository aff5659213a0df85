/*
 * Builds the complete HTML page for the Cello referral widget as one string. Two values are
 * serialized to JSON and placed into a raw-string template: the boot options object and the script
 * URL. The page first queues a boot callback on window.cello.cmd and only then adds the module
 * script element. It reports the outcome through the CelloHost host object: OnBootSucceeded after
 * boot and open, OnBootFailed when the script fails to load or any step throws, and Close from the
 * widget's onClose.
 */
using System.Text.Json;

namespace MiraLor.Referral.Cello;

/// <summary>
/// Builds the embedded HTML page hosting the Cello widget.
/// </summary>
static class CelloBootPageFactory
{
    /// <summary>
    /// The returned string is self-contained, and nothing is cached, so each call produces a fresh
    /// page from the given parameters.
    /// </summary>
    public static string CreateHtml(CelloBootParameters parameters)
    {
        // No naming policy is set, so the JSON keys come out exactly as spelled here, snake-case
        // theme_mode included. The template puts this object directly into a JavaScript
        // assignment, so any key the widget expects must be spelled the same way here. A null
        // parameter is written as a JSON null, not as an empty string.
        var bootOptions = JsonSerializer.Serialize(new
        {
            productId = parameters.ProductId,
            token = parameters.Token,
            language = parameters.Language,
            theme_mode = parameters.ThemeMode,
            hideDefaultLauncher = true,
            userAttributes = new
            {
                name = parameters.FullName,
                email = parameters.Email
            }
        });

        // Serializing a plain string gives a quoted JSON string literal, with quotes and
        // backslashes escaped. The template therefore inserts it without adding quotes of its own;
        // for example, a URL value x/y.js becomes "x/y.js" in the script.
        var scriptUrl = JsonSerializer.Serialize(parameters.ScriptUrl);

        // With the $$ prefix, only {{...}} is interpolated. Single braces in the CSS and
        // JavaScript stay literal, so new template code must keep single braces for its own blocks
        // and double braces only for C# values.
        return $$"""
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>Referral</title>
    <style>
        html, body { margin: 0; padding: 0; width: 100%; height: 100%; background: transparent; }
    </style>
</head>
<body>
    <script>
        // The component draws its own inset card with rounded corners and a drop
        // shadow, designed to float over a host page. Here the popover window is
        // the card, so stretch the component edge-to-edge and strip its own
        // chrome; the popover border and shadow are drawn by the host popup. The
        // widget uses an open shadow root, and the dialog carries stable ARIA
        // attributes, so no reliance on minified class names.
        function stretchComponentToWindow() {
            const widgetApp = document.getElementById("cello-widget-app");
            const shadowRoot = widgetApp && widgetApp.shadowRoot;
            if (!shadowRoot) {
                return;
            }
            const style = document.createElement("style");
            style.textContent = `
                [role="dialog"][aria-label="Cello"] {
                    inset: 0 !important;
                    width: 100% !important;
                    min-height: 100% !important;
                }
                [role="dialog"][aria-label="Cello"] > div {
                    border: none !important;
                    border-radius: 0 !important;
                    box-shadow: none !important;
                }
            `;
            shadowRoot.appendChild(style);
        }

        window.cello = window.cello || { cmd: [] };
        window.cello.cmd.push(async function (cello) {
            try {
                const bootOptions = {{bootOptions}};
                // The component's own close button must also dismiss the hosting
                // popover; otherwise it stays open showing an empty page. A
                // function cannot travel through the serialized options, so it is
                // attached here.
                bootOptions.onClose = function () {
                    window.chrome?.webview?.hostObjects?.CelloHost?.Close();
                };
                await cello.boot(bootOptions);
                try {
                    stretchComponentToWindow();
                } catch (styleError) {
                    console.warn("Failed to restyle the Cello component:", styleError);
                }
                // open() expands the referral panel itself; show() would only reveal
                // the floating launcher button, which we suppress via
                // hideDefaultLauncher because the app provides its own launcher.
                // A single retry absorbs the widget not being ready right after boot.
                try {
                    await cello.open();
                } catch (openError) {
                    await new Promise(resolve => setTimeout(resolve, 500));
                    await cello.open();
                }
                window.chrome?.webview?.hostObjects?.CelloHost?.OnBootSucceeded();
            } catch (error) {
                const host = window.chrome?.webview?.hostObjects?.CelloHost;
                if (host) {
                    host.OnBootFailed(String(error));
                }
            }
        });

        const script = document.createElement("script");
        script.type = "module";
        script.src = {{scriptUrl}};
        script.onerror = function () {
            const host = window.chrome?.webview?.hostObjects?.CelloHost;
            if (host) {
                host.OnBootFailed("Failed to load the Cello script.");
            }
        };
        document.head.appendChild(script);
    </script>
</body>
</html>
""";
    }
}
