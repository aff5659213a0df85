namespace PDF
{
	/// <summary>
	/// What the engine needs to open documents: the host's environment and a folder for the
	/// engine's cache.
	/// </summary>
	public partial class DocumentEnvironment
	{
		protected unsafe CPdfDocumentEnvironmentImpl* m_pEnvironment;

		private readonly Environment mEnvironment;

		private unsafe DocumentEnvironment(Environment environment, CPdfDocumentEnvironmentImpl* pEnvironment)
		{
			mEnvironment = environment;
			m_pEnvironment = pEnvironment;
		}

		public Environment Environment
		{
			get
			{
				return mEnvironment;
			}
		}

		public static unsafe DocumentEnvironment CreateEnvironment(Environment environment, string cacheDirectory)
		{
			CPdfDocumentEnvironmentImpl* pEnvironment = null;
			fixed (char* dir = cacheDirectory)
			{
				Error.ThrowIfError(Module1.OpenCachedDocument(environment, dir, &pEnvironment));
			}
			return new DocumentEnvironment(environment, pEnvironment);
		}

		public static unsafe DocumentEnvironment CreateEnvironment(Environment environment, string cacheDirectory, bool persistentCache)
		{
			CPdfDocumentEnvironmentImpl* pEnvironment = null;
			fixed (char* dir = cacheDirectory)
			{
				Error.ThrowIfError(Module1.OpenCachedDocument(environment, dir, persistentCache, &pEnvironment));
			}
			return new DocumentEnvironment(environment, pEnvironment);
		}
	}
}
