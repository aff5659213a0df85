using System;

namespace PDF
{
    /// <summary>
    /// The buttons of a script's alert, in the engine's numbering (0 - OK, 1 - OK, Cancel; 2 - Yes, No;
    /// 3 - Yes, No, Cancel).
    /// </summary>
    public enum AlertType
    {
        AlertTypeOk,
        AlertTypeOkCancel,
        AlertTypeYesNo,
        AlertTypeYesNoCancel
    }

    /// <summary>
    /// The icon of a script's alert, in the engine's numbering (0 - Error, 1 - Warning, 2 - Question, 3 - Status).
    /// </summary>
    public enum AlertIcon
    {
        AlertIconError,
        AlertIconWarning,
        AlertIconQuestion,
        AlertIconStatus
    }

    /// <summary>
    /// The answer to a script's alert, as the engine reads it (1: OK, 2: Cancel, 3: No, 4: Yes).
    /// </summary>
    public enum AlertResult
    {
        AlertResultOk = 1,
        AlertResultCancel = 2,
        AlertResultNo = 3,
        AlertResultYes = 4
    }

    /// <summary>
    /// A script asks for the system beep; a handler that plays it sets Handled.
    /// </summary>
    public class BeepEventArgs : EventArgs
    {
        public BeepEventArgs(int type)
        {
            Type = type;
        }

        public int Type { get; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// A script shows an alert; a handler that shows it sets Handled and the Result.
    /// </summary>
    public class AlertEventArgs : EventArgs
    {
        public AlertEventArgs(string message, AlertIcon icon, AlertType type, string title)
        {
            Message = message;
            Icon = icon;
            Type = type;
            Title = title;
        }

        public string Message { get; }

        public AlertIcon Icon { get; }

        public AlertType Type { get; }

        public string Title { get; }

        public bool Handled { get; set; }

        public AlertResult Result { get; set; } = AlertResult.AlertResultOk;
    }

    /// <summary>
    /// A script asks to edit the form field widget WidgetId on the page Page.
    /// </summary>
    public class EditWidgetEventArgs : EventArgs
    {
        public EditWidgetEventArgs(int page, ObjectId widgetId)
        {
            Page = page;
            WidgetId = widgetId;
        }

        public int Page { get; }

        public ObjectId WidgetId { get; }
    }

    /// <summary>
    /// A script asks to show the page Page.
    /// </summary>
    public class GoToPageEventArgs : EventArgs
    {
        public GoToPageEventArgs(int page)
        {
            Page = page;
        }

        public int Page { get; }
    }

    /// <summary>
    /// A document could not be saved as writable and was saved read-only.
    /// </summary>
    public class CannotSaveWritableEventArgs : EventArgs
    {
    }
}
