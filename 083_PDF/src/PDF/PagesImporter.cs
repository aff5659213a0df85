/*
 * Holds a native import-pages task pointer; both RunFinalizer and Dispose(bool) call lbg.
 */
using System;

namespace PDF
{
	public partial class PagesImporter : IDisposable
	{
		private unsafe CPdfImportPagesTask* m_task;
		private void RunFinalizer()
		{
			lbg();
		}
		protected virtual void Dispose(bool disposing) {
			lbg();
		}
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
			System.GC.KeepAlive(this);
		}
	}
}
