/*
 * Decides whether to offer a user-research invite and records how the user answered it.
 * ShouldDoUserResearch combines a global switch, the current UI state, session flags, stored
 * counters and remote configuration. AcceptInvite and OnInviteDeclined store the configured
 * research version, so the invite stays hidden until the configuration raises that version.
 * OnInviteClosed only hides it for the rest of the session. Each of the three answers raises
 * Changed.
 */
using System;

using QuareFen.Core.Contracts.Interfaces;

using MiraLor.ApplicationLifetime;
using MiraLor.DialogServices;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.UserResearch;
using MiraLor.Utils;
using MiraLor.UserProductResearchService.UserProductResearchSettingsProvider;

using OfficeSuite.TagManager.UserResearch;

namespace MiraLor.UserProductResearchService;

public class UserResearchService : IUserResearchService
{
	private readonly IUserResearchConfigurationProvider configProvider;
	private readonly IUserResearchSettingsProvider settingsProvider;
	private readonly IUserResearchSessionState sessionState;
	private readonly IQuarefenRegistries registries;
	private readonly IUriOpener uriOpener;
	private readonly IMainWindowActivity mainWindowActivity;
	private readonly IEngagementDialogsSessionState engagementDialogsSessionState;
	/// <summary>
	/// Only raised by this class. Configuration changes reach subscribers through
	/// configProvider.Changed, which the event accessors wire up alongside this field.
	/// </summary>
	private EventHandler changed;

	public UserResearchService(IUserResearchConfigurationProvider configProvider,
		IUserResearchSettingsProvider settingsProvider,
		IUserResearchSessionState sessionState,
		IQuarefenRegistries registries,
		IUriOpener uriOpener,
		IMainWindowActivity mainWindowActivity,
		IEngagementDialogsSessionState engagementDialogsSessionState)
	{
		this.configProvider = configProvider;
		this.settingsProvider = settingsProvider;
		this.sessionState = sessionState;
		this.registries = registries;
		this.uriOpener = uriOpener;
		this.mainWindowActivity = mainWindowActivity;
		this.engagementDialogsSessionState = engagementDialogsSessionState;
	}

	public event EventHandler Changed
	{
		// Subscribers attach to the configuration provider for config changes and are also told
		// when the invite is answered or closed.
		add { configProvider.Changed += value; changed += value; }
		remove { configProvider.Changed -= value; changed -= value; }
	}

	public string InviteUrl => configProvider.GetUserResearchConfig().UserResearchInviteUrl;

	/// <summary>
	/// The &amp;&amp; chain short-circuits, so the cheap UI and session checks run first;
	/// IsEligible, which reads stored settings and the registry, runs only when they all pass.
	/// </summary>
	public bool ShouldDoUserResearch()
	{
		if (!AppConfiguration.AutoDialogsEnabled)
		{
			return false;
		}

		UserResearchConfiguration config = configProvider.GetUserResearchConfig();

		// IsThreadModal is true while a modal loop, such as a dialog, runs on this thread; the
		// invite is not offered on top of it.
		return !System.Windows.Interop.ComponentDispatcher.IsThreadModal &&
		       mainWindowActivity.IsActive &&
		       !engagementDialogsSessionState.WasEngagementDialogShown &&
		       !sessionState.IsInviteShowing &&
		       !sessionState.WasInviteHandledThisSession &&
		       IsEligible(config) &&
		       !IsHandledForCurrentVersion(config);
	}

	public bool IsEligibleForUserResearch()
	{
		return IsEligible(configProvider.GetUserResearchConfig());
	}

	public void AcceptInvite()
	{
		MarkHandledForCurrentVersion();
		uriOpener.OpenSafe(InviteUrl);
	}

	public void OnInviteDeclined()
	{
		MarkHandledForCurrentVersion();
	}

	public void OnInviteClosed()
	{
		sessionState.WasInviteHandledThisSession = true;
		changed?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Example: with config ProductLaunches 5 and DelayInDays 7, a user with 5 launches and 7 days
	/// is eligible, but one with 4 launches is not. If the registry cannot give the first startup
	/// date, it reports 0 days, so any DelayInDays above 0 blocks eligibility.
	/// </summary>
	private bool IsEligible(UserResearchConfiguration config)
	{
		return config.IsEnabled &&
		       settingsProvider.ProductLaunches >= config.ProductLaunches &&
		       registries.GetDaysSinceFirstStartupOrZero() >= config.DelayInDays;
	}

	/// <summary>
	/// Example: a stored HandledResearchVersion of 2 with a configured version of 3 is not handled,
	/// so raising the version offers the invite again.
	/// </summary>
	private bool IsHandledForCurrentVersion(UserResearchConfiguration config)
	{
		return settingsProvider.HandledResearchVersion >= config.UserResearchVersion;
	}

	/// <summary>
	/// The value is persisted before the session flag is set and the event is raised, so Changed
	/// handlers that call ShouldDoUserResearch already see the invite as handled.
	/// </summary>
	private void MarkHandledForCurrentVersion()
	{
		settingsProvider.HandledResearchVersion = configProvider.GetUserResearchConfig().UserResearchVersion;
		sessionState.WasInviteHandledThisSession = true;
		changed?.Invoke(this, EventArgs.Empty);
	}
}
