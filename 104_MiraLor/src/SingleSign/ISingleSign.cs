/*
 * Contract with a single asynchronous Manage operation.
 */
using System.Threading.Tasks;

namespace MiraLor.SingleSign;

public interface ISingleSign
{
    Task Manage();
}
