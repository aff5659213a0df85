/*
 * Chooses whether a special character is inserted as text (0) or as a soft hyphen (1).
 */
namespace MiraLor
{
    public enum SpecialCharacterInsertionKind
    {
        Text = 0,
        SoftHyphen = 1,
    }
}
