/*
 * Wraps a native page layout pointer and forwards page recovery and saving to native calls,
 * turning each returned error code into an exception through Error.ThrowIfError.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PDF;

[StructLayout(LayoutKind.Sequential, Size = 520)]
[NativeCppClass]
internal struct CPdfPageLayout
{
}

public partial class PageLayout : LayoutRoot
{
	internal unsafe PageLayout(CPdfPageLayout* layout)
		: base((CPdfLayoutRoot*)layout)
	{
	}

	internal unsafe CPdfPageLayout* PdfPageLayout => (CPdfPageLayout*)(void*)base.PdfLayoutElement;

	public ImageLayout InsertImage(Point pt, ObjectId id)
	{
		// Delegates to the three-argument overload, passing 0.0 as its last argument.
		return InsertImage(pt, id, 0.0);
	}

	public override void SetForegroundElement(LayoutElement editedElement)
	{
		base.SetForegroundElement(editedElement);
	}

	public unsafe void RecoverPage()
	{
		Error.ThrowIfError(NativeMethods.PageLayoutRecoverPage(PdfPageLayout));
		// Keeps this wrapper reachable until the native call returns, so the collector cannot
		// reclaim it while its pointer is in use.
		GC.KeepAlive(this);
	}

	public unsafe void SaveChanges()
	{
		Error.ThrowIfError(NativeMethods.PageLayoutSaveChanges(PdfPageLayout));
		GC.KeepAlive(this);
	}
}
