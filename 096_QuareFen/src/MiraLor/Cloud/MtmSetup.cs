using System.Collections.Generic;

namespace MiraLor.Cloud
{
    /// <summary>
    /// The tag manager container that a web paywall is opened with: its id, its version and its
    /// variables, which the URL builder hands on as mtm parameters.
    /// </summary>
    public sealed record MtmSetup(string ContainerId, int? ContainerVersionId, IReadOnlyDictionary<string, string> Variables);
}
