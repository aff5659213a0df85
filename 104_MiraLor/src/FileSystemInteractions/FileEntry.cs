using System;
using MiraLor.Cloud;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.FileSystemInteractions
{
	/// <summary>
	/// One open document: its key, display name and path, plus a session for every key type except
	/// new files.
	/// </summary>
	public class FileEntry
	{
		public FileEntry(SharedLinkKey fileKey, string fileName, string filePath)
		{
			this.Initialize(fileKey, fileName, filePath);

			// On order to save this in OFS, when closing the app, we must have a valid session.
			this.Session = FileSession.NewUserSession();
		}

		/// <summary>
		/// New files get no session, so Session stays null.
		/// </summary>
		public FileEntry(NewFileKey fileKey, string fileName, string filePath)
		{
			this.Initialize(fileKey, fileName, filePath);
		}

		public FileEntry(LocalFileKey fileKey, string fileName, string filePath)
		{
			this.Initialize(fileKey, fileName, filePath);

			// On order to save this in OFS, when closing the app, we must have a valid session.
			this.Session = FileSession.NewUserSession();
		}

		/// <summary>
		/// This constructor is used when opening a FILE VERSION.
		/// </summary>
		public FileEntry(CloudFileKey fileKey, string fileName, string filePath)
			: this(fileKey, fileName, filePath, FileSession.NewUserSession())
		{
			// On order to save this in OFS, when closing the app, we must have a valid session.
		}

		/// <summary>
		/// Builds a versioned cloud key and gets a fresh user session through the chained
		/// constructor.
		/// </summary>
		public FileEntry(string account, string fileAccount, string fileKey, string version, string fileName, string filePath)
			: this(new CloudFileKey(account, fileAccount, fileKey, version), fileName, filePath)
		{
			// On order to save this in OFS, when closing the app, we must have a valid session.
		}

		/// <summary>
		/// The session is stored as given and is not checked for null.
		/// </summary>
		public FileEntry(CloudFileKey fileKey, string fileName, string filePath, FileSession session)
		{
			this.Initialize(fileKey, fileName, filePath);
			this.Session = session;
		}

		public FileKey FileKey { get; private set; }

		public string FileName { get; private set; }

		public string FilePath { get; private set; }

		public FileSession Session { get; private set; }

		private void Initialize(FileKey fileKey, string fileName, string filePath)
		{
			if (fileKey == null)
			{
				// The exception is named after the property, not the parameter.
				throw new ArgumentNullException(nameof(this.FileKey));
			}

			// The name must be non-empty, while the path only needs to be non-null, because new
			// files use an empty path.
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentException("fileName is null or empty");
			}

			if (filePath == null)
			{
				throw new ArgumentNullException(nameof(this.FilePath));
			}

			this.FileKey = fileKey;
			this.FileName = fileName;
			this.FilePath = filePath;
		}
	}
}
