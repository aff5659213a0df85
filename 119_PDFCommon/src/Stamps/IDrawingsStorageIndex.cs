/*
 * Index of stored drawing paths, with asynchronous adding and removing by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PDFCommon.Stamps
{
    public interface IDrawingsStorageIndex
    {
        List<string> Paths { get; }

        Task AddDrawingAsync(string id);

        Task RemoveDrawingAsync(string id);
    }
}
