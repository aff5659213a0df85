using System.Collections.Generic;

namespace QuareFen.IssueReporting.Collection;

/// <summary>
/// Who a report is from: the application, the product, its version, how it is installed and the
/// device.
/// </summary>
public sealed class IssueReportOrigin
{
    public IssueReportOrigin(string applicationName, string productName, string version, string deploymentType, string deviceId)
    {
        ApplicationName = applicationName;
        ProductName = productName;
        Version = version;
        DeploymentType = deploymentType;
        DeviceId = deviceId;
    }

    public string ApplicationName { get; }

    public string ProductName { get; }

    public string Version { get; }

    public string DeploymentType { get; }

    public string DeviceId { get; }
}

/// <summary>
/// A folder of logs and the name it carries inside the report.
/// </summary>
public sealed class IssueReportLogSource
{
    public IssueReportLogSource(string path, string name)
    {
        Path = path;
        Name = name;
    }

    public string Path { get; }

    public string Name { get; }
}

/// <summary>
/// The log folders a report collects.
/// </summary>
public interface IIssueReportLogSources
{
    IReadOnlyList<IssueReportLogSource> Enumerate();
}
