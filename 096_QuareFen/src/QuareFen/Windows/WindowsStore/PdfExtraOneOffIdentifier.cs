/*
 * Reports whether one of two fixed package family names is detected, by handing that set to a
 * PackageFamilyIdentifier built once in the constructor and delegating Detect to it.
 */
using System.Collections.Generic;


namespace QuareFen.Windows.WindowsStore;

public class PdfExtraOneOffIdentifier
{
	private readonly PackageFamilyIdentifier pdfExtraOneOffPackageIdentifier;

	private readonly HashSet<string> oneOffPackageFamilyNames = new HashSet<string>
	{
		"QuareFen.PDFExtra2023_8m57vzdwnbybp", "QuareFen.PdfExtraOneOffTest_8m57vzdwnbybp"
	};

	public PdfExtraOneOffIdentifier()
	{
		pdfExtraOneOffPackageIdentifier = new PackageFamilyIdentifier(oneOffPackageFamilyNames);
	}

	public bool Detect()
	{
		return pdfExtraOneOffPackageIdentifier.Detect();
	}
}
