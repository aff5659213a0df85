/*
 * Import file formats; None is 0, which is the default.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum ImportType
{
    None,
    VcfFile,
    IcsFile,
    PstOstFile
}
