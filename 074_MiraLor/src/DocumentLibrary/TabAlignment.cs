/*
 * Tab stop alignments left, center, right and decimal as 0–3.
 */
namespace DocumentLibrary
{
    public enum TabAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Decimal = 3
    }
}
