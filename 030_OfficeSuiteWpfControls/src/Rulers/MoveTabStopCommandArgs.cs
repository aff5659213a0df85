/*
 * Bundles an integer thumb index with a Twips distance as one settable pair.
 */
using static quarefen.MeasureTypes;

namespace OfficeSuite.Wpf.Controls.Rulers;

public class MoveTabStopCommandArgs
{
    public int ThumbIndex { get; set; }
    public Twips DeltaDistance { get; set; }
}
