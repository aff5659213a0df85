/*
 * Kinds of invitation email: request, reply or cancel, with None meaning no email.
 */
namespace OfficeSuite.Calendar.Core.Enums;

public enum InvitationEmailType
{
    None,
    Request,
    Reply,
    Cancel
}
