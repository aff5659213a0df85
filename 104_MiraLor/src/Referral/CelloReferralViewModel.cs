/*
 * Holds the loading and failure state for the Cello referral view and builds the boot parameters
 * from credentials, UI culture, user details and theme. The caller is expected to call
 * NotifyLoadStarted first, then NotifyLoadSucceeded or NotifyLoadFailed, and each call raises
 * change notifications for the bound properties. IsAvailable combines login state with a config
 * flag, and it is re-announced whenever the user's IsLogged changes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using QuareFen.WebView;
using QuareFen.Wpf.Themes;
using MiraLor.BrivoVia;
using MiraLor.Referral.Cello;
using MiraLor.TagManager.Providers.Referral;
using Prism.Mvvm;

namespace MiraLor.Referral;

/// <summary>
/// Owns the Cello referral state and talks to the host services.
/// </summary>
public class CelloReferralViewModel : BindableBase
{
    readonly ICelloCredentialsProvider credentialsProvider;
    readonly ICelloReferralConfigProvider configProvider;
    readonly IThemesManager themesManager;
    /// <summary>
    /// The user object is obtained once, in the constructor, and is watched for the lifetime of
    /// this view model.
    /// </summary>
    readonly UserInfo currentUser;
    bool hasLoadFailed;
    bool isLoading;

    public CelloReferralViewModel(ICelloCredentialsProvider credentialsProvider, ICelloReferralConfigProvider configProvider,
        IWebViewErrorHandler webViewErrorHandler, IThemesManager themesManager, Func<UserInfo> currentUserFactory)
    {
        this.credentialsProvider = credentialsProvider;
        this.configProvider = configProvider;
        this.themesManager = themesManager;
        WebViewErrorHandler = webViewErrorHandler;
        currentUser = currentUserFactory();
        // The weak event manager does not keep this view model alive through the user object, and
        // it filters on IsLogged alone, so other user property changes are ignored.
        PropertyChangedEventManager.AddHandler(currentUser, CurrentUser_PropertyChanged, nameof(UserInfo.IsLogged));
    }

    public IWebViewErrorHandler WebViewErrorHandler { get; }

    /// <summary>
    /// Only IsLogged changes raise a notification for this property; a change in the config flag
    /// alone is not announced.
    /// </summary>
    public bool IsAvailable => currentUser.IsLogged && GetIsEnabledByTagManager();

    public bool HasLoadFailed
    {
        get => hasLoadFailed;
        private set => SetProperty(ref hasLoadFailed, value);
    }

    public bool IsLoading
    {
        get => isLoading;
        private set => SetProperty(ref isLoading, value);
    }

    /// <summary>
    /// Fetches credentials on every call. If the provider throws, the exception reaches the caller.
    /// The language is the two-letter code of the UI culture, for example "de" for de-AT. A null
    /// name or email becomes an empty string, and any theme other than Dark maps to "light".
    /// </summary>
    internal async Task<CelloBootParameters> CreateBootParametersAsync()
    {
        var credentials = await credentialsProvider.GetCredentialsAsync();
        return new CelloBootParameters(
            credentials.ProductId,
            credentials.Token,
            credentials.ScriptUrl,
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
            currentUser.Name ?? string.Empty,
            currentUser.Email ?? string.Empty,
            themesManager.ApplicationTheme == ApplicationTheme.Dark ? "dark" : "light");
    }

    internal void NotifyLoadStarted()
    {
        // The failure flag is cleared on every new attempt, so a retry shows only the loading
        // state.
        HasLoadFailed = false;
        IsLoading = true;
    }

    internal void NotifyLoadSucceeded()
    {
        IsLoading = false;
    }

    internal void NotifyLoadFailed()
    {
        IsLoading = false;
        HasLoadFailed = true;
    }

    bool GetIsEnabledByTagManager()
    {
        return configProvider.GetIsCelloReferralEnabled();
    }

    void CurrentUser_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(IsAvailable));
    }
}
