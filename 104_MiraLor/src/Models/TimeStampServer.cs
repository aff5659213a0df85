namespace MiraLor.Models
{
    /// <summary>
    /// A time stamp server that signing can use, as the PDF settings store it (a JSON list) and the
    /// server dialogs edit it; at most one is the default.
    /// </summary>
    public class TimeStampServer
    {
        public string Name { get; set; }

        public string URL { get; set; }

        public bool IsDefault { get; set; }

        public bool RequiresLogon { get; set; }
    }
}
