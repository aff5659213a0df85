using QuareFen.Core.Contracts.Interfaces;

namespace Spreadsheet.Utils
{
    /// <summary>
    /// Hands the document engine the program's own strings: a key that the engine asks for is looked up in the
    /// program's resources.
    /// </summary>
    internal class WinLocalizer : DocumentLibrary.StringToStdStringLocalizerAdapter
    {
        private readonly IAppResourcesProvider resources;

        public WinLocalizer(IAppResourcesProvider resources)
        {
            this.resources = resources;
        }

        public override string localizeString(string lstr)
        {
            return resources.GetStringSafe(lstr);
        }
    }
}
