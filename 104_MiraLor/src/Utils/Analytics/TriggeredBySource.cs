/*
 * Names where a tracked action was triggered from, ranging from automatic or user action to
 * specific menus, banners, notifications and dialogs.
 */
namespace MiraLor.Utils.Analytics
{
    public enum TriggeredBySource
    {
        /// <summary>
        /// not_set is the first member, so it is the value of a default TriggeredBySource. Member
        /// names mix snake_case and PascalCase; if a value is sent through ToString, the member
        /// name itself is the string sent, so renaming a member changes it.
        /// </summary>
        not_set,
        auto,
        expired_subscription,
        user,
        preview_template,
        banderol,
        viewmode_banderol,
        account,
        about,
        title_bar,
        file_menu,
        card_home_screen,
        card_side_panel,
        adbanner,
        ribbon,
        context_menu, // For example on Windows 11 the three dotted menu for a Word document (when clicking ... in File Explorer)
        abondoned_purchase_notification,
        preview_template_home,
        home,
        custom_promo_notification,
        custom_promo_sidebar,
        comparison_table_per_module,
        toast,
        promo_click,
        GoPremiumButton,
        Premium_Offers_Button,
        Direct_Entry,
        FreeTrialFeature,
        PremiumFeature,
        FromFrameworkIsLocked,
        DialogBanner,
        TopBarPremiumButton,
        Other,
        Wizard,
        WYE,
        AutoTrial,
        DialogBox,
        AppFlow,
        OfficeApp,
        WinbackDialog,
        office_suite_ittoaster,
        no_cc_trial_end_notification,
        DragAndDrop,
        NotDefined,
        UserAction,
        Banner,
        ContextMenu,
        MenuButton,
        EditTab,
        ComparisonTable,
        AutoExpired,
        CreateFromScanner,
        LtFOfferDialog,
        PremiumArea,
        PremiumAreaFromSplashScreen,
        AutoRepeat,
        UpgradeTierAccounts,
        DragAndDropOutsideOfSpreadsheet
    }
}
