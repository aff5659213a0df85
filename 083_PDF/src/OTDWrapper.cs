/*
 * Wrappers that each hold a native observer pointer for opening a document or loading pages, plus
 * a plain holder that stores a document with its old and new path. In each disposable wrapper, the
 * finalizer path (RunFinalizer) and Dispose(bool) call the same routine, ldf or lep. The public
 * Dispose runs that routine, then suppresses finalization so it does not run a second time.
 */
using System;
using vc.cppcli;
using System.Runtime.InteropServices;

using System.Diagnostics.CodeAnalysis;
using PDF;

[SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
partial class OpenDocumentTaskWrapper : IDisposable {
	private unsafe CPdfLoadDocumentObserver* mObserver;
	private string mPath;
	private PDF.DocumentEnvironment mEnvironment;
	private void RunFinalizer()
	{
		ldf();
	}
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]
	bool disposing) {
		ldf();
	}
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
		// KeepAlive keeps this object reachable until Dispose has finished, so it cannot be
		// finalized while its own cleanup is still running.
		System.GC.KeepAlive(this);
	}
}
[SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
class SaveDocumentTaskWrapper {
	PDF.Document mDocument;
	string mPrevPath;
	string mNewPath;

	public SaveDocumentTaskWrapper(PDF.Document document, string prevPath, string newPath)
	{
		mDocument = document;
		mPrevPath = prevPath;
		mNewPath = newPath;
	}
}
[SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
partial class LoadPageObserverWrapper : IDisposable {
	private PDF.Document mDocument;
	private unsafe CPdfLoadPageObserver* mObserver;
	private void RunFinalizer()
	{
		lep();
	}
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]
	bool disposing) {
		lep();
	}
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
		System.GC.KeepAlive(this);
	}
}
