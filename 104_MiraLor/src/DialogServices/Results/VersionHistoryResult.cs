using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    /// <summary>
    /// The version picked in the version history: its id and its zero-based index (0 the oldest).
    /// </summary>
    public class VersionHistoryResult : IDialogResult
    {
        public VersionHistoryResult(string versionId, int versionIndex)
        {
            VersionId = versionId;
            VersionIndex = versionIndex;
        }

        public string VersionId { get; }

        public int VersionIndex { get; }
    }
}
