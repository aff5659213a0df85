using System.Threading;
using System.Threading.Tasks;

namespace PDF
{
	// The half of Document that pushes undo states, locks its file, takes its password, saves
	// it optimized and gives the native document back to the engine, as the rest of the class
	// calls them.
	public partial class Document
	{
		public unsafe void PushState(Dictionary userData, bool disableUndo)
		{
			CPdfDictionary* pUserData = userData != null ? userData.PdfDictionary() : null;
			Error.ThrowIfError(m_pDocument->PushState(pUserData, disableUndo));
			System.GC.KeepAlive(this);
		}

		private unsafe void DisposeInternal()
		{
			if (m_pDocument != null)
			{
				m_pDocument->Release();
				m_pDocument = null;
			}
		}

		/// <summary>
		/// Keeps the file at path open so that no other program changes it while the document is
		/// open; the lock on the file before is let go.
		/// </summary>
		internal unsafe void LockFile(string path)
		{
			if (m_pLockFile != null)
			{
				m_pLockFile->Release();
				m_pLockFile = null;
			}
			CPdfFile* file = null;
			fixed (char* pPath = path)
			{
				if (m_pDocument->LockFile(pPath, &file) == 0)
				{
					m_pLockFile = file;
				}
			}
		}

		private unsafe int SetPasswordInternal(string password)
		{
			fixed (char* pPassword = password)
			{
				return m_pDocument->SetPassword(pPassword);
			}
		}

		public Task SaveOptimizedAsync(string path, bool incremental, CompressionOptions options, CancellationToken cancellationToken, System.IProgress<float> progress)
		{
			return Task.Run(() => SaveOptimized(path, incremental, options, cancellationToken, progress), cancellationToken);
		}

		private unsafe void SaveOptimized(string path, bool incremental, CompressionOptions options, CancellationToken cancellationToken, System.IProgress<float> progress)
		{
			cancellationToken.ThrowIfCancellationRequested();
			fixed (char* pPath = path)
			{
				Error.ThrowIfError(m_pDocument->SaveOptimized(pPath, incremental, options.JpegQuality ?? -1, options.MaxImageDPI ?? 0.0));
			}
			progress?.Report(1f);
			System.GC.KeepAlive(this);
		}
	}
}
