using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data.InApps
{
	[Serializable]
	public class StatusesRequest
	{
		[JsonPropertyName("inAppItems")]
		public string[] InAppItems { get; set; }
	}

	[Serializable]
	public class InAppsStatuses
	{
		[JsonPropertyName("statuses")]
		public Dictionary<string, InAppStatus> Statuses { get; set; }
	}
}
