/*
 * Carries the signed-in account's details and two display flags into a preferences dialog; every
 * value is set once in the constructor and exposed read-only.
 */
using QuareFen.Framework.Wpf.DialogService;

using OfficeSuite.BrivoVia.Data;
using SynchronizerApp.ViewModels;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class ConfiguredPreferencesDialogParameters : IDialogParameters
    {
        /// <summary>
        /// Arguments are stored as given, with no null or format checks; note that isPremium and
        /// isViewMode come before rootPath here, although RootPath is declared first among the
        /// properties.
        /// </summary>
        public ConfiguredPreferencesDialogParameters(string profilePictureUrl, CloudSpace cloudSpace, LoginType loginType, string userName, string alias,
            bool isPremium, bool isViewMode, string rootPath)
        {
            ProfilePictureUrl = profilePictureUrl;
            CloudSpace = cloudSpace;
            LoginType = loginType;
            UserName = userName;
            Alias = alias;
            IsPremium = isPremium;
            IsViewMode = isViewMode;
            RootPath = rootPath;
        }

        public string ProfilePictureUrl { get; }

        public CloudSpace CloudSpace { get; }

        public LoginType LoginType { get; }

        public string UserName { get; }

        public string Alias { get; }

        public string RootPath { get; }

        public bool IsPremium { get; }

        public bool IsViewMode { get; }
    }
}
