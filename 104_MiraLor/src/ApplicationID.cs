/*
 * Numbers each application the code can run as, starting at zero.
 */
namespace MiraLor;

public enum ApplicationID
{
    Documents = 0,
    PDF = 1,
    PDF_Extra = 2,
    Slides = 3,
    Sheets = 4,
    Mail = 5,
}
