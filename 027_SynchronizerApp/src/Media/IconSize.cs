/*
 * The two icon sizes available: Small and Large.
 */
namespace SynchronizerApp.Media;

public enum IconSize
{
    Small,

    Large
}
