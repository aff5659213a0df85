/*
 * Maps a one-off edition code to a display plan name and a download link from the links provider.
 * Unknown codes give empty strings, and the plans link ignores the edition entirely.
 */
using QuareFen.Account.Product;
using MiraLor.TagManager.Providers.AppLinks;

namespace MiraLor.Controls.Dialogs.Login.OneOff;

internal class OfficeSuiteOneOffDetails : IOneOffPlans
{
	private readonly IOfficeSuiteAppsLinksConfigProvider appLinksProvider;

	public OfficeSuiteOneOffDetails(IOfficeSuiteAppsLinksConfigProvider appLinksProvider)
	{
		this.appLinksProvider = appLinksProvider;
	}

	public string GetPlanName(string oneOffEdition)
	{
		string planName = string.Empty;
		// Only the two listed codes match; null or any other code returns the empty string.
		switch (oneOffEdition)
		{
		case "OSP-W-2019":
			planName = "Home & Business 2020";
			break;
		case "OSP-W-2021":
			planName = "Home & Business 2021";
			break;
		}
		return planName;
	}

	public string GetDownloadUrl(string oneOffEdition)
	{
		string downloadUrl = string.Empty;
		// The same two codes pick the matching download link; any other code returns an empty
		// string.
		switch (oneOffEdition)
		{
		case "OSP-W-2019":
			downloadUrl = appLinksProvider.GetOfficeSuite2020DownloadUrl();
			break;
		case "OSP-W-2021":
			downloadUrl = appLinksProvider.GetOfficeSuite2021DownloadUrl();
			break;
		}
		return downloadUrl;
	}

	public string GetPlansUrl(string oneOffEdition)
	{
		return appLinksProvider.GetOfficeSuitePlansWhenDownloadOneOffUrl();
	}
}
