/*
 * Auto is -1, so the default zero value of this enum is Disabled, not Auto.
 */
namespace MiraLor.Settings
{
    public enum HardwareAccelerationSetting
    {
        Auto = -1,
        Disabled = 0,
        Enabled = 1
    }
}
