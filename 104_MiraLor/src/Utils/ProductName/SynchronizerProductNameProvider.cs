using QuareFen.IssueReporting;
using QuareFen.Telemetry.ApplicationContext;

namespace MiraLor.Utils.ProductName;

public class SynchronizerProductNameProvider : IProductNameProvider
{
    public string GetName()
    {
        return "TelreZoWindows";
    }
}
