/*
 * Names the protocol used for sending mail: either none or SMTP.
 */
namespace OfficeSuite.Mail.Common.Enums;

public enum OutboundProtocol
{
	None = 0,
	Smtp = 1
}
