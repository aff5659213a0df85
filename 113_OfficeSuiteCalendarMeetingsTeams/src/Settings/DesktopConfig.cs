namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// The signed-in state that the Teams client writes to its desktop configuration file.
    /// </summary>
    internal class DesktopConfig
    {
        public bool? IsLoggedOut { get; set; }

        public string DeviceInfoId { get; set; }

        public string UserOID { get; set; }

        public string MachineId { get; set; }

        public string DesktopSessionId { get; set; }

        public string TeamsUpnWindowUserUpn { get; set; }

        public string UserTID { get; set; }

        public string AppVersion { get; set; }

        public override string ToString() => Newtonsoft.Json.JsonConvert.SerializeObject(this);
    }
}
