using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using PDF.Controls.Annotations;

namespace PDF.Controls
{
	// What the document view model asks of the open document when it opens, unlocks, saves, signs
	// and resets it: the wrapper's Document does the work.
	public partial class PagedDocument
	{
		public static async Task<PagedDocument> OpenAsync(string path, DocumentEnvironment environment)
		{
			return new PagedDocument(await Document.OpenAsync(path, environment, CancellationToken.None));
		}

		public SignatureStatus SignaturesStatus => Document.SignaturesStatus;

		public OptionalContent OptionalContent => Document.OptionalContent;

		/// <summary>Tries the password: true when it opens the document.</summary>
		public bool SetPassword(string password)
		{
			try
			{
				Document.SetPassword(password);
			}
			catch (Error)
			{
				return false;
			}
			return !Document.RequiresPassword;
		}

		public void ResetForm(ActionResetForm action) => Document.ResetForm(action);

		public Task SaveAsync(string path, bool incremental, CancellationToken cancellationToken, IProgress<float> progress)
			=> Document.SaveAsync(path, incremental, false, cancellationToken, progress);

		public Task SaveAsync(string path, bool incremental, bool flatten, CancellationToken cancellationToken, IProgress<float> progress)
			=> Document.SaveAsync(path, incremental, flatten, cancellationToken, progress);

		public Task SaveAsync(string path, CompressionOptions options, bool incremental, CancellationToken cancellationToken, IProgress<float> progress)
			=> Document.SaveOptimizedAsync(path, incremental, options, cancellationToken, progress);

		public Task SaveAsync(SecuritySettings settings, string path, CancellationToken cancellationToken, IProgress<float> progress)
			=> Document.SaveEncryptedAsync(path, settings.UserPassword, settings.OwnerPassword, settings.Permissions, settings.EncryptMetadata, settings.EncryptionMethod, cancellationToken, progress);

		public Task SignAsync(X509Certificate2 certificate, bool certify, SigningInfo info, SignatureWidget widget, string path, IProgress<float> progress)
			=> Document.SignAsync(certificate.RawData, certify, info, (SignatureFormField)widget.Field, path, progress);

		public Task TimestampAsync(Uri url, string path, IProgress<float> progress) => Document.TimestampAsync(url, path, progress);

		public Task SaveCopyAsync(string path, CancellationToken cancellationToken = default, IProgress<float> progress = null)
			=> Document.SaveCopyAsync(path, cancellationToken, progress);

		public Task SaveRevisionAsync(string path, int size, CancellationToken cancellationToken, IProgress<float> progress)
			=> Document.SaveRevisionAsync(path, size, cancellationToken, progress);
	}
}
