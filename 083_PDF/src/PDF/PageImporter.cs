using System;
using System.Runtime.InteropServices;

namespace PDF {
	/// <summary>
	/// This class contains methods to import pages from a source document to a destination document
	/// </summary>
	public unsafe partial class PageImporter : IDisposable {
		//!\cond HIDDEN_SYMBOLS

		private Document mSrcDocument;
		private Document mDstDocument;

		private unsafe CPdfPageImporter* m_pPageImporter;

		private void lin() {
			lim();

		}
		//!\endcond

		/// <summary>
		/// Applies changes, all parameters set from the client software are applied
		/// </summary>
		public void Commit() {
			var encoder = new Dictionary();

			// push state
			mDstDocument.PushState(encoder, false);
			// Keeps this object reachable until PushState returns, so it cannot be finalized
			// during the call.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Both branches call lim(), whatever the value of disposing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing) {
			if (disposing)
				lim();
			else {
				lim();
			}
		}

		public void Dispose() {
			this.Dispose(true);
			// Finalization is skipped once Dispose(true) has run.
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

	}
}
