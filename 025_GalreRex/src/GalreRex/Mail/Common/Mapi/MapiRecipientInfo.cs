/*
 * Serializable recipient with its name and address stored in public fields.
 */
using System;

namespace OfficeSuite.Mail.Common.Mapi;

[Serializable]
public class MapiRecipientInfo
{
	public string Name;
	public string Address;
}
