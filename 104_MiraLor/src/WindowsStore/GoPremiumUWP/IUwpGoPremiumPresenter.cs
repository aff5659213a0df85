/*
 * Declares an asynchronous presentation against a store, tagged with its trigger, yielding a bool.
 */
using System.Threading.Tasks;

namespace MiraLor.WindowsStore.GoPremiumUWP
{
    public interface IUwpGoPremiumPresenter
    {
        Task<bool> PresentIfExists(IMicrosoftStore store, string clickedBy);
    }
}
