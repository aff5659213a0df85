/*
 * Enumerations for editor choices: annotation editor kinds, page ranges, rotations, page insert
 * positions, sections and page-label number styles.
 */
namespace PDFApp.ViewModels
{
    public enum AnnotationEditorType
    {
        Generic,
        Note,
        Shape,
        Ellipse,
        FreeText,
        Highlight,
        FreeDraw,
        Line,
        Stamp,
        Attachment
    }

    public enum Ranges
    {
        All,
        Selection,
        Custom,
    }
    
    public enum RotationDirections
    {
        /// <summary>
        /// Values are rotation angles in degrees, signed so that counter-clockwise is -90.
        /// </summary>
        Clockwise = 90,
        CounterClockwise = -90,
        Degrees180 = 180,
    }

    public enum PagePositions
    {
        Before,
        After,
        AsFirst,
        AsLast
    }

    public enum Sections
    {
        New,
        Previous
    }

    public enum LabelFormats
    {
        None = 0,
        /// <summary>
        /// Each value is the character code of its format letter, e.g. Decimal is 'D' (68); None is
        /// 0.
        /// </summary>
        Decimal = 'D',
        LowercaseLetter = 'a',
        UppercaseLetter = 'A',
        LowercaseRoman = 'r',
        UppercaseRoman = 'R',
    }
}
