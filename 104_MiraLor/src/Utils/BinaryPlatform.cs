namespace MiraLor.Utils
{
    /// <summary>
    /// The bitness the running program was built for, "64" or "32": the About page shows it
    /// ("64-bit") and the updater asks the update feed for the installer of the same bitness.
    /// </summary>
    public class BinaryPlatform
    {
        public string GetPlatform()
        {
            return System.Environment.Is64BitProcess ? "64" : "32";
        }
    }
}
