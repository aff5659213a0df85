/*
 * Supplies the used-library entries as a LibsUsed sequence through one Provide call.
 */
using System.Collections.Generic;

namespace MiraLor.Controls.FileMenuWindow.About
{
    public interface ILibrariesUsedProvider
    {
        IEnumerable<LibsUsed> Provide();
    }
}
