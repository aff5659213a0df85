/*
 * Contract for a bare signal call that carries no payload and returns no result.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Rpc.GenericSignaling
{
    public interface ISignalingService
    {
        Task SendSignalAsync();
    }
}
