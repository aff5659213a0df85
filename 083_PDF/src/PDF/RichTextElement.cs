/*
 * Holds a native ObjectHandleAlt pointer for a rich text element, exposes it through
 * PdfTextElement, and calls FreeElement whether disposing is true or false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PDF;

public partial class RichTextElement : IDisposable
{
	private unsafe ObjectHandleAlt* m_pElement;

	private void InvokeFreeElement()
	{
		FreeElement();
	}

	public unsafe ObjectHandleAlt* PdfTextElement => m_pElement;

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			FreeElement();
			return;
		}
		FreeElement();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}
