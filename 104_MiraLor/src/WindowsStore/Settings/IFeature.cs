/*
 * A feature's name and support flag, with the flag stored as a string.
 */
namespace MiraLor.WindowsStore.Settings;

public interface IFeature
{
    string Name { get; set; }

    string IsSupported { get; set; }
}
