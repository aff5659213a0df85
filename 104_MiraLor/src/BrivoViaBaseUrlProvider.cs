namespace MiraLor
{
    public class BrivoViaBaseUrlProvider : QuareFen.Core.Contracts.Interfaces.IBrivoViaBaseUrlProvider
    {
    }
}
