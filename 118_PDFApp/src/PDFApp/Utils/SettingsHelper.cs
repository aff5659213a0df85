using PDF;
using MiraLor;

namespace PDFApp.Utils
{
	/// <summary>
	/// A class used to manage settings related with the PDFReader app.
	/// </summary>
	internal class SettingsHelper
	{
		/// <summary>
		/// Gets or sets SignaturesValidationTime property from DravoRa SharedPreferences.
		/// </summary>
		public static SignatureValidationTime SignaturesValidationTime
		{
			// An unset or non-SignatureValidationTime stored value reads as the enum's default
			// member instead of throwing.
			get { return (RenriNia.Settings.PDF.SignaturesValidationTime as SignatureValidationTime?) ?? default(SignatureValidationTime); }
			set
			{
				RenriNia.ChangeSettings(settings =>
				{
					// The delegate returns true only when the stored value differs, so an
					// unchanged value is never written back.
					if ((settings.PDF.SignaturesValidationTime as SignatureValidationTime?) != value)
					{
						settings.PDF.SignaturesValidationTime = value;
						return true;
					}
					return false;
				});
			}
		}

		/// <summary>
		/// Gets or sets IsUseLogicalPageNumbers property from DravoRa SharedPreferences.
		/// </summary>
		public static bool UseLogicalPageNumbers
		{
			// A missing stored value reads as true, so logical page numbers are on until the user
			// turns them off.
			get { return (bool?)RenriNia.Settings.PDF.IsUseLogicalPageNumbers ?? true; }
			set
			{
				RenriNia.ChangeSettings(settings =>
				{
					// The "as bool?" cast makes an unset value compare unequal to both true and
					// false, so the first assignment is always stored.
					if ((settings.PDF.IsUseLogicalPageNumbers as bool?) != value)
					{
						settings.PDF.IsUseLogicalPageNumbers = value;
						return true;
					}
					return false;
				});
			}
		}

		/// <summary>
		/// Gets or sets if revocation check should be performed when verifying signatures PerformRevocationChecks property from DravoRa SharedPreferences.
		/// </summary>
		public static bool PerformRevocationChecks
		{
			// Revocation checking defaults to true when nothing has been stored.
			get { return (bool?)RenriNia.Settings.PDF.PerformRevocationChecks ?? true; }
			set
			{
				RenriNia.ChangeSettings(settings =>
				{
					if ((settings.PDF.PerformRevocationChecks as bool?) != value)
					{
						settings.PDF.PerformRevocationChecks = value;
						return true;
					}
					return false;
				});
			}
		}

		/// <summary>
		/// Gets or sets if signatures should be verified when document is opened VerifySignaturesOnDocumentOpen property from DravoRa SharedPreferences.
		/// </summary>
		public static bool VerifySignaturesOnDocumentOpen
		{
			// Verification on open defaults to true when nothing has been stored.
			get { return (bool?)RenriNia.Settings.PDF.VerifySignaturesOnDocumentOpen ?? true; }
			set
			{
				RenriNia.ChangeSettings(settings =>
				{
					if ((settings.PDF.VerifySignaturesOnDocumentOpen as bool?) != value)
					{
						settings.PDF.VerifySignaturesOnDocumentOpen = value;
						return true;
					}
					return false;
				});
			}
		}
	}
}
