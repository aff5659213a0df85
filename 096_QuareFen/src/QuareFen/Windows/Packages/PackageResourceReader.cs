/*
 * Reads files packed into the app as resources, picking the variant for one requested language.
 * GetStorageFile looks the path up in the main resource map and resolves it with a
 * view-independent context that holds only that language. It returns the matching StorageFile, or
 * null when the path is unknown or nothing resolves. GetStoragFile, GetFileStream and GetString
 * all call it. GetFile builds on GetFileStream, so every public method returns null for a missing
 * resource.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Windows.ApplicationModel.Resources.Core;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuareFen.Windows.Packages;
public class PackageResourceReader
{
    public async Task<MemoryStream?> GetFileStream(string path, string language)
    {

        StorageFile file = await GetStorageFile(path, language);
        if (file != null)
        {

            IRandomAccessStreamWithContentType stream = await file.OpenReadAsync();
            using Stream readStream = stream.AsStreamForRead();
            // The whole file is copied into memory, so the returned stream stays usable after
            // readStream is disposed at the end of this block.
            MemoryStream memoryStream = new MemoryStream();
            await readStream.CopyToAsync(memoryStream);
            // CopyToAsync leaves the position at the end, so it is rewound to let callers read
            // from the first byte.
            memoryStream.Position = 0L;
            return memoryStream;
        }
        return null;
    }
    public async Task<StorageFile> GetStoragFile(string path, string language)
    {
        return await GetStorageFile(path, language);
    }
    public async Task<byte[]> GetFile(string path, string language)
    {
        // The null-conditional turns a missing resource into a null array rather than an
        // exception.
        return (await GetFileStream(path, language))?.ToArray();
    }
    public async Task<string?> GetString(string path, string language)
    {
        StorageFile file = await GetStorageFile(path, language);
        if (file != null)
        {
            return await FileIO.ReadTextAsync(file);
        }
        return null;
    }

    private async Task<StorageFile?> GetStorageFile(string path, string language)
    {
        if (ResourceManager.Current.MainResourceMap.TryGetValue(path, out var value))
        {
            ResourceContext forViewIndependentUse = ResourceContext.GetForViewIndependentUse();
            // The context's language list is replaced with only the caller's language, so
            // resolution does not use the user's default languages.
            forViewIndependentUse.Languages = new string[1] { language };
            ResourceCandidate resourceCandidate = value.Resolve(forViewIndependentUse);
            if (resourceCandidate != null)
            {
                // Get the resource as StorageFile.
                return await resourceCandidate.GetValueAsFileAsync();
            }
        }
        // Reached when the path is not a key in the map or when resolving it gives no candidate.
        return null;
    }
}
