/*
 * Wraps a native security handler pointer together with its document. Finalization and
 * Dispose(bool) both call lde, and Dispose suppresses the finalizer afterwards.
 * StandardSecurityHandler only forwards its arguments to the base.
 */
using System;
using System.Runtime.InteropServices;
using vc.cppcli;

namespace PDF
{
	public partial class SecurityHandler : IDisposable
	{
		protected Document mDocument;
		protected unsafe CPdfSecurityHandler* m_pSecurityHandler;
		private void RunFinalizer()
		{
			lde();
		}
		public unsafe CPdfSecurityHandler* @PdfSecurityHandler()
		{
			return m_pSecurityHandler;
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]
		bool disposing) {
			lde();
		}
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
			System.GC.KeepAlive(this);
		}
	}

	public partial class StandardSecurityHandler : PDF.SecurityHandler
	{
		/// <summary>
		/// Internal, so only code in this assembly can create one from a native handler.
		/// </summary>
		internal unsafe StandardSecurityHandler(PDF.Document document, CPdfSecurityHandler * handler)
			: base(document, handler)
		{ }
	}
}
