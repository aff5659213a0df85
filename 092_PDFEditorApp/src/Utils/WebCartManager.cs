/*
 * Builds the web cart view model and gives the hosting WebView2 a per-app user data folder under
 * the application data directory. GetCart combines the tag-manager cart configuration with a
 * language code mapped to one the cart supports. It returns null when automation test mode is on
 * or no URL template is configured. Change notices from the configuration provider are re-raised
 * as CartChanged so the UI can rebuild the cart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuareFen;
using QuareFen.Configuration;
using QuareFen.Logging;
using QuareFen.Wpf.Controls;
using MiraLor;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using PDFEditorApp.TagManager.Configurations;
using PDFEditorApp.ViewModels;

namespace PDFEditorApp.Utils
{
    public class WebCartManager : IWebCartManager, IWebViewFolder
    {
        private readonly WebCartMessageExecutor executor;
        private readonly IWebView2CartConfigProvider cartProvider;

        public event EventHandler CartChanged;

        public WebCartManager(WebCartMessageExecutor executor, IWebView2CartConfigProvider cartProvider)
        {
            this.executor = executor;
            this.cartProvider = cartProvider;

            // The event is re-raised with this manager as sender and empty args, whatever the
            // provider sent.
            cartProvider.Changed += (_, _) => CartChanged?.Invoke(this, EventArgs.Empty);
        }

        public string UserDataFolder
        {
            get
            {
                return Path.Combine(PathConstants.ApplicationDataDirectory, ApplicationEx.AppRegistryName, "WVRTUserDataFolder");
            }
        }

        private static bool ShouldShowCart => !AppConfiguration.AutomationTestModeEnabled;

        private static readonly HashSet<string> webCodes = new()
        {
            "en-us", // English
            "bg-bg", // Bulgarian
            "ru-ru", // Russian
            "es-es", // Spanish
            "fr-fr", // French
            "de-de", // German
            "it-it", // Italian
            "pt-br", // Portughese
            "ja-jp", // Japanese
            "zh-cn", // Chinese
            "ar-ar", // Arabic
            "hi-in", // Hindi
            "he-il", // Hebrew
            "sv-se", // Swedish
            "th-th", // Thai
            "tr-tr", // Turkish
        };

        /// <summary>
        /// A null template yields null, as does automation test mode, so every caller must handle a
        /// missing cart.
        /// </summary>
        public WebCartViewModel GetCart(string background)
        {
            if (ShouldShowCart)
            {
                var mappedCode = MapCodes();
                var config = cartProvider.GetWebView2RuntimeCartConfiguration();

                if (config.CartUrlTemplate is not null)
                {
                    return new(executor, config.CartUrlTemplate, config.CartName, config.IsRemoveable, mappedCode, background);
                }
            }

            return null;
        }

        private string MapCodes()
        {
            // we want to force webcart to english if the incoming code is not supported
            var mappedCode = "en-us"; // default is en-us
            // Lower-casing lets "DE-DE" match de-de. An unlisted code such as "nl-nl" keeps en-us.
            // "ar-eg" is not in the set, so it is redirected to ar-ar only after the lookup.
            var currentCode = FourLetterLanguageProvider.Instance.Code.ToLower();
            if (webCodes.Contains(currentCode))
            {
                mappedCode = currentCode;
            }

            if (currentCode.Equals("ar-eg"))
            {
                mappedCode = "ar-ar";
            }

            return mappedCode;
        }
    }
}
