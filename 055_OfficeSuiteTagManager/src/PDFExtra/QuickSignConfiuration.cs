/*
 * Data-contract settings for quick sign: a lock flag, an A/B test group and a signature count,
 * plus a Default fallback.
 */
using System;
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.PDFExtra
{
	[DataContract(Name = "QuickSignConfiuration", Namespace = "http://quarefen.com")]
	public class QuickSignConfiuration
	{
		/// <summary>
		/// Each call returns a new instance, so a caller that changes it affects no other caller;
		/// unlocked, empty group, count int.MaxValue.
		/// </summary>
		public static QuickSignConfiuration Default
		{
			get
			{
				return new QuickSignConfiuration 
				{ 
					IsLocked = false, 
					ABTestGroup = string.Empty, 
					AvailableSignatures = Int32.MaxValue 
				};
			}
		}

		[DataMember(Name = "IsLocked")]
		public bool IsLocked { get; set; }

		[DataMember(Name = "ABTestGroup")]
		public string ABTestGroup { get; set; }

		[DataMember(Name = "AvailableSignatures")]
		public int AvailableSignatures { get; set; }
	}
}
