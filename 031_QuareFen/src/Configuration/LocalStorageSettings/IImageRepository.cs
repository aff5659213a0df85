/*
 * Contract to fetch image data by URI and to save it.
 */
namespace QuareFen.Configuration.LocalStorageSettings;

public interface IImageRepository
{
    ImageData GetImage(string uri);
    void SaveImage(ImageData image);
}
