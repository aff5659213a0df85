/*
 * JSON request body that pairs one file identifier with a sequence of per-account device info
 * request items.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class AccountDeviceInfoRequest
	{
		[JsonPropertyName("fileId")]
		public FileId FileId { get; set; }

		[JsonPropertyName("requestItems")]
		public IEnumerable<AccountDeviceInfoRequestItem> RequestItems { get; set; }
	}
}
