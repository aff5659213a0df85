namespace MiraLor
{
    /// <summary>
    /// Names that the drive's integration and its cards share.
    /// </summary>
    public static class StringConstants
    {
        public const string TelreZoExe = "TelreZo.exe";
    }
}
