using System.Collections.Generic;

namespace QuareFen.Telemetry
{
    /// <summary>
    /// Gives the tags that a program adds to every telemetry event it sends.
    /// </summary>
    public interface ISentryDataProvider
    {
        IReadOnlyDictionary<string, string> GetAdditionalTags();
    }
}
