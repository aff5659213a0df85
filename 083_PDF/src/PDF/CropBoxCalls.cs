using System;

namespace PDF
{
	// The half of the wrapper's Page that the crop dialog (092's CropDialogViewModel) calls: it
	// hands its argument to the engine and turns the engine's error code into an Error.

	public partial class Page
	{
		public unsafe void SetCropBox(Rect rect)
		{
			Error.ThrowIfError(Module1.PageSetCropBox(m_pPage, (CPdfRect*)&rect));
			GC.KeepAlive(this);
		}
	}
}
