/*
 * Rounding choices: none, round to nearest, floor or ceiling.
 */
namespace MiraLor
{
    public enum RoundingMode
    {
        None,
        RoundToNearest,
        Floor,
        Ceiling
    }
}
