/*
 * Downloads an image over HTTP and decodes it into a WPF BitmapImage, passing cancellation to the
 * request and throwing on a non-success status.
 */
using System.IO;
using System.Net.Http;
using System.Windows.Media.Imaging;

namespace MiraLor.Utils;

public static class UriImageLoader
{
    public static async Task<BitmapImage> LoadImageAsync(string uriString, CancellationToken cancellationToken)
    {
        // A malformed string makes the Uri constructor throw UriFormatException, which reaches the
        // caller.
        var uri = new Uri(uriString);
        return await LoadBitmapImageFromHttpAsync(uri, cancellationToken);
    }

    private static async Task<BitmapImage> LoadBitmapImageFromHttpAsync(Uri uri, CancellationToken cancellationToken)
    {
        using var httpClient = new HttpClient();
        var response = await httpClient.GetAsync(uri, cancellationToken);
        response.EnsureSuccessStatusCode();

        using var stream = await response.Content.ReadAsStreamAsync();
        return CreateBitmapImageFromStream(stream);
    }

    private static BitmapImage CreateBitmapImageFromStream(Stream stream)
    {
        var bitmapImage = new BitmapImage();
        bitmapImage.BeginInit();
        bitmapImage.StreamSource = stream;
        // OnLoad reads the whole stream during EndInit, which is needed because the stream is
        // disposed when the caller's using scope ends.
        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
        bitmapImage.EndInit();

        return bitmapImage;
    }
}
