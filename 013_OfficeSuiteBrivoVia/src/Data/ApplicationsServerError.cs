using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	/// <summary>
	/// The applications server's error reply: a body holding both "error" and "message".
	/// </summary>
	[Serializable]
	public class ApplicationsServerError
	{
		[JsonPropertyName("error")]
		public string Error { get; set; }

		[JsonPropertyName("message")]
		public string Message { get; set; }
	}
}
