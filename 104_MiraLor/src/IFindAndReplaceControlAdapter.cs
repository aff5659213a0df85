/*
 * Defines find and replace adapters. The find contract exposes CanFind with a parameterless change
 * event, asynchronous next and previous searches, and cancellation. The replace contract extends
 * it with CanReplace, its own change event, and asynchronous replace-next and replace-all.
 */
using System.Threading.Tasks;

namespace MiraLor
{
    public delegate void CanFindChanged();

    public delegate void CanReplaceChanged();

    public interface IFindControlAdapter
    {
        event CanFindChanged CanFindChanged;

        bool CanFind { get; }

        Task FindNext();

        Task FindPrev();

        void CancelFind();
    }

    public interface IReplaceControlAdapter : IFindControlAdapter
    {
        event CanReplaceChanged CanReplaceChanged;

        bool CanReplace { get; }

        Task ReplaceNext();

        Task ReplaceAll();
    }
}
