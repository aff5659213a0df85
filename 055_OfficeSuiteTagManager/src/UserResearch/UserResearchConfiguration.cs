using System;
namespace OfficeSuite.TagManager.UserResearch;

/// <summary>
/// User Research Configuration Class
/// </summary>
public record UserResearchConfiguration(
	bool IsEnabled,
	int UserResearchVersion,
	int DelayInDays,
	string UserResearchInviteUrl,
	int ProductLaunches)
{
	/// <summary>
	/// Default Instance
	/// </summary>
	public static UserResearchConfiguration Default { get; } = new UserResearchConfiguration(
		false, 1, 5, String.Empty, 3);
}
