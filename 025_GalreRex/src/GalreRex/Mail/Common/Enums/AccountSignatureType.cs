/*
 * Names the kind of message a signature applies to: new, reply, forward, or none.
 */
namespace OfficeSuite.Mail.Common.Enums;

public enum AccountSignatureType
{
	None = 0,
	New = 1,
	Reply = 2,
	Forward = 3
}
