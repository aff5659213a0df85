/*
 * Carries the name of whatever triggered the rate-us dialog. A null value throws
 * ArgumentNullException, while an empty string is accepted.
 */
using QuareFen.Framework.Wpf.DialogService;
using System;

namespace PDFEditorApp.Dialogs.Parameters
{
    public class RateUsParameters : IDialogParameters
    {
        public RateUsParameters(string triggeredBy)
        {
            TriggeredBy = triggeredBy ?? throw new ArgumentNullException(nameof(triggeredBy));
        }

        public string TriggeredBy { get; }
    }
}
