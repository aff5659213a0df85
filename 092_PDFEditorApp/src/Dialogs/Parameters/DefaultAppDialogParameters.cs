/*
 * Holds the inputs for the default-app dialog: what triggered it and whether to offer a
 * do-not-show-again option.
 */
namespace PDFEditorApp.Dialogs.Parameters
{
    using QuareFen.Framework.Wpf.DialogService;
    using System;

    public class DefaultAppDialogParameters : IDialogParameters
    {
        public DefaultAppDialogParameters(string triggeredBy, bool showDoNotShowAgainOption)
        {
            // A null trigger is rejected here, so TriggeredBy is never null once an instance
            // exists.
            this.TriggeredBy = triggeredBy ?? throw new ArgumentNullException(nameof(triggeredBy));
            this.ShowDoNotShowAgainOption = showDoNotShowAgainOption;
        }

        public string TriggeredBy { get; }

        public bool ShowDoNotShowAgainOption { get; }
    }
}
