namespace OfficeSuite.Mail.Common.Enums;

public enum AccountSignatureType
{
	None = 0,
	NewMail = 1,
	Reply = 2,
	Forward = 3
}
