/*
 * FileResult extended with the owner's profile, read from "ownerProfile".
 */
using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class FileDetails : FileResult
	{
		[JsonPropertyName("ownerProfile")]
		public OwnerProfile OwnerProfile { get; set; }
	}
}
