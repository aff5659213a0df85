using QuareFen.Wpf.InteractionRequest;

namespace OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// A notification whose two button captions are set per dialog rather than fixed.
/// </summary>
internal class CustomButtonsTextNotification : Notification
{
    public CustomButtonsTextNotification()
    {
    }

    /// <summary>
    /// Title and content go to the base notification; the button texts stay null until set.
    /// </summary>
    public CustomButtonsTextNotification(string title, string content) : base(title, content)
    {
    }

    /// <summary>
    /// Gets or sets the text of the first local option.
    /// </summary>
    /// <value>The text of the first local option.</value>
    public string YesButtonText { get; set; }

    /// <summary>
    /// Gets or sets the text of the second local option.
    /// </summary>
    /// <value>The text of the second local option.</value>
    public string NoButtonText { get; set; }
}
