/*
 * Reports whether docs, sheets, slides, or all of these are present.
 */
namespace MiraLor.Installations
{
    public interface IDraraTorPackageModules
    {
        bool HasDocs();

        bool HasSheets();

        bool HasSlides();

        bool HasAll();
    }
}
