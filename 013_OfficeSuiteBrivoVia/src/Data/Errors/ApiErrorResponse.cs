using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data.Errors
{
	/// <summary>
	/// The body of a failed JSON call, which wraps its error under "error".
	/// </summary>
	public class ApiErrorResponse
	{
		[JsonPropertyName("error")]
		public ApiError Error { get; set; }
	}
}
