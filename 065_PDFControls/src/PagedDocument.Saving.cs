using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using PDF.Controls.Annotations;

namespace PDF.Controls
{
	// What the document view model asks of the open document when it opens, unlocks, saves, signs
	// and resets it, and what the signatures panel asks of its signatures: the wrapper's Document
	// does the work.
	public partial class PagedDocument
	{
		public static async Task<PagedDocument> OpenAsync(string path, DocumentEnvironment environment)
		{
			return new PagedDocument(await Document.OpenAsync(path, environment, CancellationToken.None));
		}

		public SignatureStatus SignaturesStatus => Document.SignaturesStatus;

		public long OriginalFileSize => Document.OriginalFileSize;

		/// <summary>
		/// The signatures in the order they were applied, each with its field and first widget and its
		/// revision (numbered from 1); a signature whose field is missing or has no widget is skipped,
		/// as the signature fields' list skips it.
		/// </summary>
		public IReadOnlyList<SignatureInfo> Signatures
		{
			get
			{
				var signatures = new List<SignatureInfo>();
				foreach (var signature in Document.Signatures)
				{
					if (Document.Form?.FindField(signature.FormFieldId) is SignatureFormField signatureField && signatureField.WidgetIds.Count > 0)
						signatures.Add(new SignatureInfo(Document, signatureField, signatureField.WidgetIds[0], signatures.Count + 1));
				}
				return signatures;
			}
		}

		public Task VerifySignature(int index, SignatureValidationTime validationTime, bool performRevocationChecks, CancellationToken cancellationToken)
			=> Document.VerifySignature(index, validationTime, performRevocationChecks, cancellationToken);

		public Task VerifySignatures(SignatureValidationTime validationTime, bool performRevocationChecks, CancellationToken cancellationToken, IProgress<float> progress)
			=> Document.VerifySignatures(validationTime, performRevocationChecks, cancellationToken, progress);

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

		/// <summary>A new page content of the document, which Pages.InsertPage makes a page.</summary>
		public FormContentLayout CreateFormContentLayout() => FormContentLayout.Create(Document);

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

		/// <summary>
		/// The length the document would have on disk: a copy, optimized when options are given, is
		/// saved to a temporary file in tempDir, measured and deleted.
		/// </summary>
		public async Task<long> CalcSizeAsync(string tempDir, CancellationToken cancellationToken, IProgress<float> progress = null, CompressionOptions? options = null)
		{
			string path = System.IO.Path.Combine(tempDir, System.IO.Path.GetRandomFileName());
			try
			{
				if (options == null)
					await Document.SaveCopyAsync(path, cancellationToken, progress);
				else
					await Document.SaveOptimizedAsync(path, false, options.Value, cancellationToken, progress);
				return new System.IO.FileInfo(path).Length;
			}
			finally
			{
				System.IO.File.Delete(path);
			}
		}
	}
}
