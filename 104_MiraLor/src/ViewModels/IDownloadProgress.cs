using System;

namespace MiraLor.ViewModels
{
    /// <summary>Takes a file download's progress, in percent.</summary>
    public interface IDownloadProgress : IProgress<int>
    {
    }
}
