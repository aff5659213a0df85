/*
 * What's-new state: the version that was last shown.
 */
namespace MiraLor.Settings
{
    public interface IOldWhatIsNewSettings
    {
        string ShowedVersion { get; set; }
    }
}
