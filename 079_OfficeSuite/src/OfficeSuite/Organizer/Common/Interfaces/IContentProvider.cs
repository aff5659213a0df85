/*
 * Supplies content as a string, either directly or as a task.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IContentProvider
    {
        string GetContent();
        Task<string> GetContentAsync();
    }
}
