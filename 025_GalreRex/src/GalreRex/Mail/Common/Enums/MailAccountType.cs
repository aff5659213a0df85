/*
 * Lists account kinds. Most Description strings hold keys, Temp's is empty and Optimized has none.
 * Numbering jumps from 5 to 10, and the values are stored as a setting, so keep them as they are.
 */
using System.ComponentModel;

namespace OfficeSuite.Mail.Common.Enums;

public enum MailAccountType
{
	None = 0,

	[Description("OSM_AccountAdvancedIMAP")]
	Imap = 1,

	[Description("OSM_AccountAdvancedPop3")]
	Pop3 = 2,

	[Description("")]
	Temp = 3,

	[Description("OSM_AccountAdvancedExchange")]
	Exchange = 4,

	[Description("OSM_AccountAdvancedGraph")]
	Graph = 5,

	[Description("OSM_AccountAdvancedLocal")]
	Local = 10,

	Optimized = 11,
}
