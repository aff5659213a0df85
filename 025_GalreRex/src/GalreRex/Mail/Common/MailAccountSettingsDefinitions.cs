/*
 * Declares each per-account mail setting as a static SettingDefinition that pairs a storage key
 * with a default value. The default is the second constructor argument, for example 5 for the
 * draft interval and 30000 for the POP3 login delay. Every definition passes false as the third
 * argument except ExcludedCertificatesSerialNumberFromValidationSession.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Configuration;
using System;

namespace OfficeSuite.Mail.Common;

public class MailAccountSettingsDefinitions
{
	//Mail

	//Description: Is signature enabled or disabled
	public static readonly SettingDefinition<bool> UseSignature = new("mail_add_signature", true, false);

	//Description: Is saving drafts enabled or disabled
	public static readonly SettingDefinition<bool> SaveDraftsOn = new("mail_save_drafts_on", false, false);

	//Description: After what period should drafts be saved
	public static readonly SettingDefinition<int> SaveDraftsMinutes = new("mail_save_drafts_minutes", 5, false);

	/// <summary>
	/// Its default is a fixed HTML snippet. Obsolete makes any new reference raise a build warning.
	/// </summary>
	[Obsolete("Do not use. It is kept only for migrating between the old and the new signature structure.")]
	public static readonly SettingDefinition<string> Signature =
		new("mail_signature", "<div>Sent with LorvoTec for Windows PC</div><a href='https://www.mailapp.example' style='text-decoration:none; color:#2562AB;'>www.mailapp.example</a>", false);

	/// <summary>
	/// Defaults to true, so appending to the sent folder is allowed until the account setting says
	/// otherwise.
	/// </summary>
	public static readonly SettingDefinition<bool> CanAppendToSentFolder = new("mail_can_append_to_sent_folder", true, false);

	/// <summary>
	/// Holds excluded certificate serial numbers as a single string that starts empty.
	/// </summary>
	public static readonly SettingDefinition<string> ExcludedCertificatesSerialNumberFromValidation =
		new("mail_excluded_certificates_serial_number_from_validation", string.Empty, false);

	/// <summary>
	/// Uses its own key, so these serial numbers are stored apart from the list above.
	/// </summary>
	public static readonly SettingDefinition<string> ExcludedCertificatesSerialNumberFromValidationSession = new("mail_excluded_certificates_serial_number_from_validation_session", string.Empty, true);

	//Description: Delay milliseconds after server connection, to verify login when its pop3
	public static readonly SettingDefinition<int> Pop3ConnectionLoginDelay = new("mail_pop3_connection_login_delay", 30000, false);

	public static readonly SettingDefinition<string> MailAddress = new("mail_address", string.Empty, false);
	public static readonly SettingDefinition<string> DisplayName = new("mail_display_name", string.Empty, false);
	/// <summary>
	/// The Enums. prefix names the enum type, because this field is also called MailAccountType.
	/// </summary>
	public static readonly SettingDefinition<MailAccountType> MailAccountType = new("mail_account_type", Enums.MailAccountType.None, false);
	/// <summary>
	/// Both secure-connection settings default to Auto, which the converter maps to MailKit's Auto.
	/// </summary>
	public static readonly SettingDefinition<MailSecureSocketOptions> IncomingSecureConnection = new("mail_incoming_secure_connection", MailSecureSocketOptions.Auto, false);
	public static readonly SettingDefinition<string> IncomingServerAddress = new("mail_incoming_server_address", string.Empty, false);
	/// <summary>
	/// Ports default to 0 for both servers, not to any protocol's standard port.
	/// </summary>
	public static readonly SettingDefinition<int> IncomingServerPort = new("mail_incoming_server_port", 0, false);
	public static readonly SettingDefinition<string> OutgoingServerAddress = new("mail_outgoing_server_address", string.Empty, false);
	public static readonly SettingDefinition<int> OutgoingServerPort = new("mail_outgoing_server_port", 0, false);
	public static readonly SettingDefinition<MailSecureSocketOptions> OutgoingSecureConnection = new("mail_outgoing_secure_connection", MailSecureSocketOptions.Auto, false);
	/// <summary>
	/// MinValue as the default means an account that has never synced compares earlier than any
	/// real date.
	/// </summary>
	public static readonly SettingDefinition<DateTime> LastSyncDateTimeUTC = new("mail_last_sync_date", DateTime.MinValue, false);
	/// <summary>
	/// These two default to the same fixed date rather than to MinValue.
	/// </summary>
	public static readonly SettingDefinition<DateTime> AccountCreatedDateUTC = new("mail_account_created_date", new DateTime(2019, 1, 3), false);
	public static readonly SettingDefinition<DateTime> LastSyncDateBeforeResynchronizationUTC = new("last_sync_date_before_resynchronization", new DateTime(2019, 1, 3), false);
	/// <summary>
	/// Signature ids default to 0, one each for new, reply and forward mail.
	/// </summary>
	public static readonly SettingDefinition<ulong> NewMailSignatureId = new("mail_new_mail_signature_id", 0, false);
	public static readonly SettingDefinition<ulong> ReplySignatureId = new("mail_reply_signature_id", 0, false);
	public static readonly SettingDefinition<ulong> ForwardSignatureId = new("mail_forward_signature_id", 0, false);
	/// <summary>
	/// Its key is hyphenated, unlike the underscore keys around it, so it must be matched exactly
	/// as written.
	/// </summary>
	public static readonly SettingDefinition<string> ReplyToAddress = new("reply-to-address", string.Empty, false);
	public static readonly SettingDefinition<bool> IncomingRequiresAuthentication = new("incoming_requires_authentication", true, false);
	public static readonly SettingDefinition<bool> OutgoingRequiresAuthentication = new("outgoing_requires_authentication", true, false);
}
