using QuareFen.Account.Product;
using MiraLor.TagManager.Providers.AppLinks;

namespace MiraLor.Controls.Dialogs.Login.OneOff;

/// <summary>
/// Maps a one-time edition code to its display name and download link.
/// </summary>
internal class OfficeSuiteOneOffDetails : IOneOffPlans
{
	private readonly IOfficeSuiteAppsLinksConfigProvider appLinksProvider;

	public OfficeSuiteOneOffDetails(IOfficeSuiteAppsLinksConfigProvider appLinksProvider)
	{
		this.appLinksProvider = appLinksProvider;
	}

	/// <summary>
	/// Unknown or null editions give an empty name, and the download method gives an empty URL.
	/// </summary>
	public string GetPlanName(string oneOffEdition)
	{
		string text = string.Empty;
		switch (oneOffEdition)
		{
		case "OSP-W-2019":
			text = "Home & Business 2020";
			break;
		case "OSP-W-2021":
			text = "Home & Business 2021";
			break;
		}
		return text;
	}

	public string GetDownloadUrl(string oneOffEdition)
	{
		string text = string.Empty;
		switch (oneOffEdition)
		{
		case "OSP-W-2019":
			text = appLinksProvider.GetOfficeSuite2020DownloadUrl();
			break;
		case "OSP-W-2021":
			text = appLinksProvider.GetOfficeSuite2021DownloadUrl();
			break;
		}
		return text;
	}

	/// <summary>
	/// The plans link is the same for every edition; the argument is not used.
	/// </summary>
	public string GetPlansUrl(string oneOffEdition)
	{
		return appLinksProvider.GetOfficeSuitePlansWhenDownloadOneOffUrl();
	}
}
