using System;
using OfficeSuite.Organizer.Common.Configuration;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Common;

/// <summary>
/// The settings of the application as a whole (not of one account), read and written through
/// IApplicationSettingsService. It holds the definitions that the suite's built code reads from it.
/// </summary>
public class ApplicationSettingsDefinitions
{
    /// <summary>
    /// When a mail or calendar operation last succeeded (UTC); DateTime.MinValue until one has.
    /// </summary>
    public static readonly SettingDefinition<DateTime> LastSuccessfullMailOperationDateTime = new("last_successfull_mail_operation_date_time", DateTime.MinValue);
    public static readonly SettingDefinition<DateTime> LastSuccessfullCalendarOperationDateTime = new("last_successfull_calendar_operation_date_time", DateTime.MinValue);

    public static readonly SettingDefinition<bool> DoNotAskSetDefaultFileAssociations = new("do_not_ask_set_default_file_associations", false);
    public static readonly SettingDefinition<bool> DoNotAskExpandGroupRecipients = new("do_not_ask_expand_group_recipients", false);
    public static readonly SettingDefinition<bool> DisableConfirmationForCommandExecutionOnGroupItems = new("disable_confirmation_for_command_execution_on_group_items", false);
    public static readonly SettingDefinition<bool> OfflineMode = new("offline_mode", false);

    /// <summary>
    /// The Guid of the default account, which the account list shows first; empty until one is chosen.
    /// </summary>
    public static readonly SettingDefinition<string> DefaultAccountGuid = new("default_account_guid", string.Empty);

    /// <summary>
    /// Set when the calendar is first introduced to an existing user; the Organizer shows its welcome popup once and clears it.
    /// </summary>
    public static readonly SettingDefinition<bool> ShouldShowCalendarPopup = new("should_show_calendar_popup", false);

    /// <summary>
    /// The searches typed in the search bar, oldest first, as one serialized SingleColumnStringCollection.
    /// </summary>
    public static readonly SettingDefinition<string> SearchSuggestions = new("search_suggestions", string.Empty);

    /// <summary>
    /// The mail list's columns (name, index, width) as JSON; empty until a layout is saved.
    /// </summary>
    public static readonly SettingDefinition<string> GridViewColumnDefinitions = new("grid_view_column_definitions", string.Empty);

    /// <summary>
    /// The calendar's schedule view: its selection index and its view definition (ScheduleViewViewDefinitionType as int;
    /// 0, no definition, shows the month).
    /// </summary>
    public static readonly SettingDefinition<int> ScheduleViewSelectionIndex = new("schedule_view_selection_index", 0);
    public static readonly SettingDefinition<int> SelectedScheduleViewViewDefinitionType = new("selected_schedule_view_view_definition_type", 0);
    public static readonly SettingDefinition<double> LowSpaceWarningRatio = new("low_space_warning_ratio", 0.9);

    /// <summary>
    /// The main window's layout (LayoutSettings): the pane sizes, 0 until a pane is resized (the account pane's is
    /// LayoutFirstPart), the arrangement, and the mail viewer's zoom in percent in the main and compose windows.
    /// </summary>
    public static readonly SettingDefinition<double> LayoutFirstPart = new("layout_first_part", 0);
    public static readonly SettingDefinition<double> VerticalLayoutMailListView = new("vertical_layout_mail_list_view", 0);
    public static readonly SettingDefinition<double> VerticalLayoutMailViewer = new("vertical_layout_mail_viewer", 0);
    public static readonly SettingDefinition<double> HorizontalLayoutMailListView = new("horizontal_layout_mail_list_view", 0);
    public static readonly SettingDefinition<double> HorizontalLayoutMailViewer = new("horizontal_layout_mail_viewer", 0);
    public static readonly SettingDefinition<MainLayoutType> MainLayoutType = new("main_layout_type", Enums.MainLayoutType.Mail);
    public static readonly SettingDefinition<MailLayoutType> MailLayoutType = new("mail_layout_type", Enums.MailLayoutType.Horizontal);
    public static readonly SettingDefinition<MailLayoutOptions> MailLayoutOptions = new("mail_layout_options", Enums.MailLayoutOptions.None);
    public static readonly SettingDefinition<double> MainWindowMailViewerZoomLevel = new("main_window_mail_viewer_zoom_level", 100.0);
    public static readonly SettingDefinition<double> ComposeWindowMailViewerZoomLevel = new("compose_window_mail_viewer_zoom_level", 100.0);
}
