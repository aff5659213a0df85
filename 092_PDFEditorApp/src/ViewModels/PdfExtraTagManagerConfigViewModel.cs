/*
 * Fills a test-config dialog with one entry per config value of PdfExtraTagManagerConfigProvider.
 * There is one explicit ABTestGroup entry, plus one entry for each public instance method declared
 * directly on the provider type, found by reflection.
 */
using System;
using PDFEditorApp.TagManager;
using MiraLor.Dialogs;
using MiraLor.Dialogs.ViewModels;
using MiraLor.TagManager.Providers;
using QuareFen.Core.Contracts.Interfaces;

namespace PDFEditorApp.ViewModels
{
    internal class PdfExtraTagManagerConfigViewModel : TestConfigsBaseViewModel
    {
        private readonly PdfExtraTagManagerConfigProvider provider;
        private readonly ILogger logger;

        public PdfExtraTagManagerConfigViewModel(PdfExtraTagManagerConfigProvider provider, ILogger logger)
        {
            this.provider = provider;
            this.logger = logger;
        }


        protected override void PopulateConfigs()
        {
            // With the `as` cast, a provider that is not a TagManagerConfigProvider is passed as
            // null.
            base.InitSetupVariables(provider as TagManagerConfigProvider);

            // This entry reads ABTestGroup when it is used, unlike the reflected entries below.
            base.AddConfiguration(new NameActionPair("ABTestGroup", () => base.SendToOutput(provider.ABTestGroup)));

            var type = typeof(PdfExtraTagManagerConfigProvider);
            // DeclaredOnly skips inherited methods. Property getters are methods too, so they
            // appear under their get_ names.
            var methods = type.GetMethods(System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
            foreach (var x in methods)
            {
                try
                {
                    var args = new object[x.GetParameters().Length];
                    // Every argument is null. The value is computed once here, so the entry shows
                    // the value captured when the dialog is filled, not a fresh one.
                    var config = x.Invoke(provider, args);

                    base.AddConfiguration(new NameActionPair(x.Name, () => base.SendToOutput(config)));
                }
                catch (Exception exc)
                {
                    // A method that throws is logged and gets no entry; the loop continues with
                    // the rest.
                    logger.LogWarn(exc);
                }
            }
        }
    }
}
