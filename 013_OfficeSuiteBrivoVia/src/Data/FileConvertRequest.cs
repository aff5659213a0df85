/*
 * JSON request to convert a file between formats. The source and destination formats are fixed at
 * construction, while engine preferences, languages, flags, page count and an optional JSON
 * payload are set afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class FileConvertRequest
	{
		public FileConvertRequest(string sourceFormat, string destinationFormat)
		{
			SrcFormat = sourceFormat;
			DstFormat = destinationFormat;
		}

		[JsonPropertyName("srcFormat")]
		public string SrcFormat { get; }

		[JsonPropertyName("dstFormat")]
		public string DstFormat { get; }

		[JsonPropertyName("enginePrefs")]
		public string[] EnginePrefs { get; set; }

		/// <summary>
		/// Defaults to an empty collection, so "languages" serializes as [] rather than null unless
		/// it is reassigned.
		/// </summary>
		[JsonPropertyName("languages")]
		public IReadOnlyCollection<string> Languages { get; set; }=Array.Empty<string>();

		[JsonPropertyName("flags")]
		public string[] Flags { get; set; }

		[JsonPropertyName("numPages")]
		public int? NumPages { get; set; }

		/// <summary>
		/// Left out of the JSON entirely when null.
		/// </summary>
		[JsonPropertyName("jsonPayload")]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string JsonPayload { get; set; }
	}
}
