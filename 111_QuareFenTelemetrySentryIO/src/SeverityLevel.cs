namespace QuareFen.Telemetry
{
    /// <summary>
    /// How serious a message sent to the telemetry service is.
    /// </summary>
    public enum SeverityLevel
    {
        Warning
    }
}
