/*
 * Carries a connection test's outcome; Error and StatusCode start empty rather than null.
 */
namespace OfficeSuite.Calendar.Common.DataTransfer;

public class ConnectionTestResult
{
    public bool IsSuccessful { get; set; }
    public bool IsAuthenticationError { get; set; }
    public string Error { get; set; } = string.Empty;
    public string StatusCode { get; set; } = string.Empty;
    public bool IsCancelled { get; set; }
}
