namespace OfficeSuite.Wpf.Controls.Rulers;

/// <summary>
/// Payload for a ruler command that adds a tab stop where the ruler was clicked.
/// </summary>
public class AddTabStopCommandArgs
{
    public TabAlignment Alignment { get; set; }
    public double Position { get; set; }
}
