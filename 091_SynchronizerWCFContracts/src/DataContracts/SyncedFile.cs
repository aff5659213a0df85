/*
 * Describes one synced file as returned by the three SyncedFile lookups of the service contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Synchronizer.WCF.Contracts.DataContracts
{
	[DataContract]
	public class SyncedFile
	{
		[DataMember]
		public string Account { get; set; }
		[DataMember]
		public string Key { get; set; }
		[DataMember]
		public string Path { get; set; }
		/// <summary>
		/// A list rather than one string, so it crosses the wire as a sequence of path strings and
		/// may arrive null.
		/// </summary>
		[DataMember]
		public List<string> CloudPath { get; set; }
		[DataMember]
		public string HeadRevision { get; set; }
		[DataMember]
		public DateTime Modified { get; set; }
	}
}
