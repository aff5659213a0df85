using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiraLor.Controls.FileMenuWindow.FileNew
{
    /// <summary>
    /// Gets the prices for the given templates. The keys in the return value correspond with the given ones.
    /// </summary>
    public delegate Task<Dictionary<string, string>> GetTemplatesPrices(IEnumerable<string> inApps);
}
