/*
 * Two plain data holders for number format choices: one describes a concrete named pattern and the
 * other a format category. The category holder's AutomationId maps each EFormatTypes value to a
 * fixed identifier string. All setters are internal, so only code in the same assembly fills these
 * objects.
 */
using ExcelLibInterop;
using System.Resources;

namespace Spreadsheet.Dialogs
{
	public class NamedNumberFormat
	{
		public string DisplayText { get; internal set; }
		public string Pattern { get; internal set; }
		public EFormatTypes FormatType { get; internal set; }
		public bool IsTime { get; internal set; }

		public string AutomationId { get; internal set; }
	}

	public class NumberFormatData
	{
		public string DisplayName { get; internal set; }
		public EFormatTypes FormatType { get; internal set; }
		public bool IsTime { get; internal set; }

		public string AutomationId
		{
			get
			{
				switch (FormatType)
				{
					case EFormatTypes.eFormatGeneral: return "GeneralItem";
					case EFormatTypes.eFormatNumber: return "NumberItem";
					case EFormatTypes.eFormatCurrency: return "CurrencyItem";
					case EFormatTypes.eFormatAccounting: return "AccountingItem";
					// Date and time share one format type, so IsTime chooses between the time and
					// date identifiers.
					case EFormatTypes.eFormatDateTime: return IsTime ? "TimeItem" : "DateItem";
					case EFormatTypes.eFormatPercentage: return "PercentageItem";
					case EFormatTypes.eFormatFraction: return "FractionItem";
					case EFormatTypes.eFormatScientific: return "ScientificItem";
					case EFormatTypes.eFormatText: return "TextItem";
					case EFormatTypes.eFormatSpecial: return "SpecialItem";
					case EFormatTypes.eFormatCustom: return "CustomItem";
					// Any other value falls back to the enum member's name.
					default: return FormatType.ToString();
				};
			}
		}
	}
}
