namespace PDF
{
	/// <summary>
	/// Work that the engine hands to the host's UI thread.
	/// </summary>
	public interface IAction
	{
		void Run();
	}

	/// <summary>
	/// The host of the engine: a subclass runs the engine's actions on its UI thread.
	/// </summary>
	public abstract class Environment
	{
		private readonly bool mSingleThreaded;

		private readonly bool mBackgroundTasks;

		protected Environment(bool singleThreaded, bool backgroundTasks)
		{
			mSingleThreaded = singleThreaded;
			mBackgroundTasks = backgroundTasks;
		}

		public bool SingleThreaded => mSingleThreaded;

		public bool BackgroundTasks => mBackgroundTasks;

		/// <summary>
		/// The bytes that the engine may keep of decoded XObjects; 256 MiB, as the resource manager's.
		/// </summary>
		public virtual int XObjectCacheSize => 0x10000000;

		/// <summary>
		/// The installed font that the host matches to a document's font descriptor (and CID font
		/// collection), for the engine to embed; none unless the host looks fonts up.
		/// </summary>
		public virtual SystemFont FindSystemFont(FontDescriptor descriptor, string cidFontCollection) => null;

		protected abstract void RunOnUIThread(IAction action);
	}
}
