/*
 * One page of a cursor-paged blob listing, where the Cursor setter recomputes EndOfList on every
 * assignment, including during deserialization.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class BinPagedResult
	{
		private string _cursor;

		[JsonPropertyName("blobs")]
		public List<Blob> Blobs { get; set; }

		[JsonPropertyName("cursor")]
		public string Cursor
		{
			get => _cursor;
			set
			{
				_cursor = value;
				// A cursor of "stop" in any letter case marks the last page, while null or any
				// other cursor leaves EndOfList false.
				EndOfList = string.Equals(_cursor, "stop", StringComparison.OrdinalIgnoreCase);
			}
		}

		[JsonIgnore]
		public bool EndOfList { get; private set; }
	}
}
