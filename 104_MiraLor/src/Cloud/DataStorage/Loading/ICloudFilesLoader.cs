/*
 * Contract for a loader whose only member, a synchronous Load, receives a CloudFilesManager to
 * work with.
 */
namespace MiraLor.Cloud.DataStorage.Loading;

internal interface ICloudFilesLoader
{
    void Load(CloudFilesManager openFilesManager);
}
