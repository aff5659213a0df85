/*
 * Converts sensitivity levels between the EWS Sensitivity enum and the vCard ClassificationType
 * enum, in both directions.
 */
using Microsoft.Exchange.WebServices.Data;

using OfficeSuite.Contacts.VCardParser.Types;

public static partial class EnumExtensions
{
	/// <summary>
	/// Normal becomes None and Personal becomes Public. Any unlisted value falls back to None.
	/// </summary>
	public static ClassificationType ToClassificationType(this Sensitivity sensitivity)
	{
		return sensitivity switch
		{
			Sensitivity.Normal => ClassificationType.None,
			Sensitivity.Personal => ClassificationType.Public,
			Sensitivity.Private => ClassificationType.Private,
			Sensitivity.Confidential => ClassificationType.Confidential,
			_ => ClassificationType.None,
		};
	}

	/// <summary>
	/// This is the inverse of ToClassificationType, so each listed value round-trips. Any unlisted
	/// value falls back to Normal.
	/// </summary>
	public static Sensitivity ToSensitivity(this ClassificationType classificationType)
	{
		return classificationType switch
		{
			ClassificationType.None => Sensitivity.Normal,
			ClassificationType.Public => Sensitivity.Personal,
			ClassificationType.Private => Sensitivity.Private,
			ClassificationType.Confidential => Sensitivity.Confidential,
			_ => Sensitivity.Normal,
		};
	}
}
