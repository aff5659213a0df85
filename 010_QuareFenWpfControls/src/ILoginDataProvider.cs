/*
 * Asynchronously supplies the exchange-code parameters as one string.
 */
using System.Threading.Tasks;

namespace QuareFen.Wpf.Controls;

public interface ILoginDataProvider
{
    Task<string> GetExchangeCodeParameters();
}
