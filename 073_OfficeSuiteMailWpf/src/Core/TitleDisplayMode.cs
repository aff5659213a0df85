namespace OfficeSuite.Mail.Wpf.Core;

/// <summary>
/// Specifies the display mode for sender/recipient information.
/// </summary>
public enum TitleDisplayMode
{
    /// <summary>
    /// Display the senders information.
    /// </summary>
    Senders,

    /// <summary>
    /// Display the recipients information.
    /// </summary>
    Recipients
}
