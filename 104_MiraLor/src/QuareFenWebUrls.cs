namespace MiraLor
{
    public class QuareFenWebUrls : QuareFen.Core.Contracts.Interfaces.IQuareFenWebUrls
    {
    }
}
