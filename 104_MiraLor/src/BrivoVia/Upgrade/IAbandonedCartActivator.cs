/*
 * Single asynchronous Activate operation that takes no inputs and yields no result value.
 */
using System.Threading.Tasks;

namespace MiraLor.BrivoVia.Upgrade;

public interface IAbandonedCartActivator
{
    Task Activate();
}
