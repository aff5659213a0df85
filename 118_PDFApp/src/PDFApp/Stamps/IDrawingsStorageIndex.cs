/*
 * Index of stored drawings: exposes their paths and asynchronously adds or removes entries by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PDFApp.Stamps
{
    public interface IDrawingsStorageIndex
    {
        List<string> Paths { get; }

        Task AddDrawingAsync(string id);
        Task RemoveDrawingAsync(string id);
    }
}
