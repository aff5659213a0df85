/*
 * Strike styles valued 0–2, with SS_NOT_SET at -1 when no value is given.
 */
namespace DocumentLibrary
{
    public enum StrikeStyle
    {
        SS_NOT_SET = -1,
        SS_noStrike = 0,
        SS_sngStrike = 1,
        SS_dblStrike = 2
    }
}
