/*
 * Mutable holder for one in-app entry: its identifier, a type label, and highlight and selection
 * flags.
 */
using System;

namespace OfficeSuite.TagManager.StoreInApp
{
	public class UwpInAppData
	{
		/// <summary>
		/// Takes inApp before type, which is the reverse of the property order.
		/// </summary>
		public UwpInAppData(string inApp, string type, bool isHighlighted, bool isSelected)
		{
			InApp = inApp;
			Type = type;
			IsHighlighted = isHighlighted;
			IsSelected = isSelected;
		}

		public string Type { get; set; }

		public string InApp { get; set; }

		public bool IsHighlighted { get; set; }

		public bool IsSelected { get; set; }
	}
}
