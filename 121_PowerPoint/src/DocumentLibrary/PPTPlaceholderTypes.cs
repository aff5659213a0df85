/*
 * Two enumerations for spacing units and paragraph text alignment, each using -1 for NONE.
 */
namespace DocumentLibrary
{        
    public enum PowerPointSpacingTypes
    {
        NONE = -1,
        LINES = 0,
        POINTS = 1
    }

    public enum PowerPointTextAlignmentTypes
    {
        NONE = -1,
        LEFT = 0,
        CENTER = 1,
        RIGHT = 2,
        JUSTIFY = 3
    }
}
