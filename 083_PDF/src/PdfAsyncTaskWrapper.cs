/*
 * Holds a native async task pointer and a TaskCompletionSource whose Task is exposed to callers.
 * Finalization and Dispose(bool) both call lfc.
 */
using System;
using System.Threading.Tasks;
using vc.cppcli;
using System.Runtime.InteropServices;

partial class PdfAsyncTaskWrapper : IDisposable {
	private unsafe IPdfAsyncTaskInternal* m_pTask;
	private TaskCompletionSource<int> mTCS;
	public System.Threading.Tasks.Task Task {
		get {
			var task = mTCS.Task;
			GC.KeepAlive(this);
			return task;
		}
	}
	private void RunFinalizer()
	{
		lfc();
	}
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]
	bool disposing) {
		lfc();
	}
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
		System.GC.KeepAlive(this);
	}
}
