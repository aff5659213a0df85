/*
 * Holds a connection test outcome; Error and StatusCode start empty, not null, and every flag
 * starts false.
 */
namespace OfficeSuite.Contacts.Common.DataTransfer
{
	public class ConnectionTestResult
	{
		public string Error { get; set; } = string.Empty;

		public bool IsSuccessful { get; set; }

		public string StatusCode { get; set; } = string.Empty;
		
		public bool IsAuthenticationError { get; set; }
		
		public bool IsCancelled { get; set; }
	}
}
