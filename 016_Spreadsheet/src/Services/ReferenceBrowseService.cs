/*
 * Declares ReferenceBrowseService, a class with no members or behavior.
 */
namespace Spreadsheet.Services
{

    class ReferenceBrowseService
    {
    }
}
