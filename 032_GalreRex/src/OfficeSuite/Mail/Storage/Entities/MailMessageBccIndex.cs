/*
 * Declares a distinct IndexEntity type for the Bcc index, with no members of its own.
 */
using OfficeSuite.Organizer.Storage.Entities;
namespace OfficeSuite.Mail.Storage.Entities;

public class MailMessageBccIndex : IndexEntity;
