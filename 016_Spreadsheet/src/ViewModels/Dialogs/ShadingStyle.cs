/*
 * Six shading directions, with Horizontal as zero and thus the default.
 */
namespace Spreadsheet.ViewModels.Dialogs
{
	internal enum ShadingStyle
	{
		Horizontal,
		Vertical,
		DiagonalUp,
		DiagonalDown,
		FromCorner,
		FromCenter
	}
}
