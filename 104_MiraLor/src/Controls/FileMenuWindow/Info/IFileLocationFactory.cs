/*
 * Produces the LocationViewModel for the file location property asynchronously.
 */
using System.Threading.Tasks;

namespace MiraLor.Controls.FileMenuWindow.Info
{
    public interface IFileLocationFactory
    {
        Task<LocationViewModel> GetLocationProperty();
    }
}
