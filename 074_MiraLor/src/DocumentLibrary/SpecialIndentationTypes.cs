/*
 * Indent kinds none, first line and hanging as 0–2; -1 unset, COUNT is 3.
 */
namespace DocumentLibrary
{
    public enum SpecialIndentationTypes
    {
        NOT_SET = -1,
        NONE = 0,
        FIRST_LINE,
        HANGING,
        COUNT
    }
}
