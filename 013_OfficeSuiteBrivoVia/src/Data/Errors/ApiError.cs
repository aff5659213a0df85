using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data.Errors
{
	/// <summary>
	/// The error object of a failed JSON call: its code and the server's message.
	/// </summary>
	public class ApiError
	{
		[JsonPropertyName("code")]
		public string Code { get; set; }

		[JsonPropertyName("message")]
		public string Message { get; set; }
	}
}
