/*
 * JSON state of a conversion job: its id, upload and download URLs, status, chosen engine, error
 * fields, start and finish times, result file ids, zip download, result count, supported engines
 * and a failover map.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class FileConvertResult
	{
		[JsonPropertyName("id")]
		public string Id { get; set; }

		[JsonPropertyName("uploadUrl")]
		public string UploadUrl { get; set; }

		[JsonPropertyName("downloadUrls")]
		public string[] DownloadUrls { get; set; }

		[JsonPropertyName("status")]
		public FileConvertStatus Status { get; set; }

		[JsonPropertyName("engine")]
		public string Engine { get; set; }

		[JsonPropertyName("error")]
		public string Error { get; set; }

		[JsonPropertyName("errorDetails")]
		public string ErrorDetails { get; set; }

		[JsonPropertyName("started")]
		public long Started { get; set; }

		/// <summary>
		/// Nullable, so a job without "finished" yields null, whereas Started, being non-nullable,
		/// reads 0 when absent.
		/// </summary>
		[JsonPropertyName("finished")]
		public long? Finished { get; set; }

		[JsonPropertyName("fileIds")]
		public string[] FileIds { get; set; }

		[JsonPropertyName("zipDownloadUrl")]
		public string ZipDownloadUrl { get; set; }

		[JsonPropertyName("zipFileId")]
		public string ZipFileId { get; set; }

		[JsonPropertyName("numResultFiles")]
		public int NumResultFiles { get; set; }

		[JsonPropertyName("supportedEngines")]
		public string[] SupportedEngines { get; set; }

		[JsonPropertyName("failovers")]
		public Dictionary<string, string> Failovers { get; set; }
	}
}
