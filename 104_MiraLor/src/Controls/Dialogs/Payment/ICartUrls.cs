/*
 * Contract for asynchronously obtaining the in-app cart URLs.
 */
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.Payment
{
    public interface ICartUrls
    {
        Task<InAppCartUrls> Load();
    }
}
