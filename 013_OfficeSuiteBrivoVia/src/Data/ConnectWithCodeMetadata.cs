/*
 * JSON metadata holding an Apple redirect URI and a user name, the latter serialized under "name".
 */
using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class ConnectWithCodeMetadata
	{
		[JsonPropertyName("apple_redirect_uri")]
		public string AppleRedirectUri { get; set; }
		[JsonPropertyName("name")]
		public string AppleUserName { get; set; }
	}
}
