/*
 * Something that can be told to refresh itself through a single method.
 */
namespace SynchronizerApp.ViewModels;

public interface IRefreshChecked
{
    void Refresh();
}
