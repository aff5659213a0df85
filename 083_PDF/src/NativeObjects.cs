// The halves of the wrapper's task classes that give their native observers and tasks back to the
// engine, as their Dispose methods and finalizers call them. Each clears its pointer, so a second
// call does nothing.

partial class OpenDocumentTaskWrapper
{
	private unsafe void ldf()
	{
		if (mObserver != null)
		{
			mObserver->Release();
			mObserver = null;
		}
	}
}

partial class LoadPageObserverWrapper
{
	private unsafe void lep()
	{
		if (mObserver != null)
		{
			mObserver->Release();
			mObserver = null;
		}
	}
}

partial class PdfAsyncTaskWrapper
{
	private unsafe void lfc()
	{
		if (m_pTask != null)
		{
			m_pTask->Release();
			m_pTask = null;
		}
	}
}
