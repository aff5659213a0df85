/*
 * Crossing point settings: auto, custom value or maximum, with the custom value held as a string
 * and read-only labels.
 */
namespace MiraLor.Controls
{
    public interface ICrossesProperties
    {
        bool IsCrossesSupported { get; }

        bool IsCrossesAuto { get; set; }

        bool IsCrossesCustom { get; set; }

        bool IsCrossesMaximum { get; set; }

        string CrossesValue { get; set; }

        string CrossesCustomLabel { get; }

        string CrossesMaximumLabel { get; }
    }
}
