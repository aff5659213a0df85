/*
 * Builds the header text for a size group: the localized bucket name followed by its byte range in
 * parentheses. The name table is static and is filled on first construction. GetGroupHeaderText
 * picks the range wording by bucket type: only the upper bound for Tiny, only the lower bound for
 * Enormous, and both ends otherwise.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

using CommonServiceLocator;

namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
	internal class SizeGroupToTextProvider
	{

		private static Dictionary<SizeGroupType, string> sizeGroupTypeToStringMap;
		/// <summary>
		/// Field initializers run before the constructor body, so this service is ready when the
		/// table below is built.
		/// </summary>
		private readonly ILocalizationService localization =
			ServiceLocator.Current.GetInstance<ILocalizationService>();
		
		public SizeGroupToTextProvider()
		{
			// The table is filled only while the static field is null, so every later instance
			// reuses the strings localized by the first one.
			sizeGroupTypeToStringMap ??= new Dictionary<SizeGroupType, string>
			{
				{SizeGroupType.None, string.Empty},
				{SizeGroupType.Tiny, localization.Localize("OSM_MailListView_SizeGroup_TinyHeaderText")},
				{SizeGroupType.Small, localization.Localize("OSM_MailListView_SizeGroup_SmallHeaderText")},
				{SizeGroupType.Medium, localization.Localize("OSM_MailListView_SizeGroup_MediumHeaderText")},
				{SizeGroupType.Large, localization.Localize("OSM_MailListView_SizeGroup_LargeHeaderText")},
				{SizeGroupType.VeryLarge, localization.Localize("OSM_MailListView_SizeGroup_VeryLargeHeaderText")},
				{SizeGroupType.Huge, localization.Localize("OSM_MailListView_SizeGroup_HugeHeaderText")},
				{SizeGroupType.Enormous, localization.Localize("OSM_MailListView_SizeGroup_EnormousHeaderText")},
			};
		}
	
		public string GetGroupHeaderText(SizeGroupType sizeGroupType, ULongRange range)
		{
			string rangeText = string.Empty;
			
			if (sizeGroupType == SizeGroupType.Tiny)
			{
				rangeText = "< " + FileSizeUtils.GetHumanReadableFileSize(range.End);
			}
			else if (sizeGroupType == SizeGroupType.Enormous)
			{
				rangeText = "> " + FileSizeUtils.GetHumanReadableFileSize(range.Start);
			}
			else
			{
				rangeText = FileSizeUtils.GetHumanReadableFileSize(range.Start) 
				            + " - " + FileSizeUtils.GetHumanReadableFileSize(range.End);
			}

			// Every SizeGroupType value has an entry. None maps to an empty name, which leaves the
			// text starting with " (" followed by the range.
			return sizeGroupTypeToStringMap[sizeGroupType] + " (" + rangeText + ")";
		}
	}
}
