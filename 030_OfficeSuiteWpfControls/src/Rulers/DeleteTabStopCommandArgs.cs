using static quarefen.MeasureTypes;

namespace OfficeSuite.Wpf.Controls.Rulers;

/// <summary>
/// Payload for a ruler command that removes the tab stop dragged off the ruler.
/// </summary>
public class DeleteTabStopCommandArgs
{
    public Twips Position { get; set; }
}
