using System;
using System.Threading;
using System.Threading.Tasks;

namespace PDF
{
	// The half of Document that opens a file, saves it in the forms that the document view model
	// asks for (as it is, flattened, encrypted, signed, time-stamped, as a copy, as a signed
	// revision), resets a form and reads the status of its signatures, as the rest of the class
	// calls the engine.
	public partial class Document
	{
		public Document()
		{
		}

		private unsafe Document(CPdfDocument* document)
		{
			m_pDocument = document;
		}

		public static Task<Document> OpenAsync(string path, DocumentEnvironment environment, CancellationToken cancellationToken)
		{
			return Task.Run(() => Open(path, environment), cancellationToken);
		}

		private static unsafe Document Open(string path, DocumentEnvironment environment)
		{
			CPdfDocument* document = null;
			fixed (char* pPath = path)
			{
				Error.ThrowIfError(Module1.DocumentOpen(environment.PdfEnvironment(), pPath, &document));
			}
			return new Document(document);
		}

		/// <summary>The status of the document's signatures taken together.</summary>
		public unsafe SignatureStatus SignaturesStatus
		{
			get
			{
				int status = m_pDocument != null ? m_pDocument->GetSignaturesStatus() : 0;
				GC.KeepAlive(this);
				return (SignatureStatus)status;
			}
		}

		public unsafe Task SaveAsync(string path, bool incremental, bool flatten, CancellationToken cancellationToken, IProgress<float> progress)
		{
			return RunSave(path, cancellationToken, progress, pPath => SaveInternal(pPath, incremental, flatten));
		}

		public unsafe Task SaveEncryptedAsync(string path, string userPassword, string ownerPassword, int permissions, bool encryptMetadata, CryptMethod method, CancellationToken cancellationToken, IProgress<float> progress)
		{
			return RunSave(path, cancellationToken, progress, pPath => SaveEncryptedInternal(pPath, userPassword ?? "", ownerPassword ?? "", permissions, encryptMetadata, method));
		}

		/// <summary>Signs the field with the certificate (its DER bytes name it in the system's store) and saves.</summary>
		public unsafe Task SignAsync(byte[] certificate, bool certify, SigningInfo info, SignatureFormField field, string path, IProgress<float> progress)
		{
			return RunSave(path, CancellationToken.None, progress, pPath => SignInternal(pPath, certificate, certify, info, field));
		}

		public unsafe Task TimestampAsync(Uri url, string path, IProgress<float> progress)
		{
			return RunSave(path, CancellationToken.None, progress, pPath => TimestampInternal(pPath, url.ToString()));
		}

		public unsafe Task SaveCopyAsync(string path, CancellationToken cancellationToken, IProgress<float> progress)
		{
			return RunSave(path, cancellationToken, progress, pPath => SaveCopyInternal(pPath));
		}

		public unsafe Task SaveRevisionAsync(string path, int size, CancellationToken cancellationToken, IProgress<float> progress)
		{
			return RunSave(path, cancellationToken, progress, pPath => SaveRevisionInternal(pPath, size));
		}

		public unsafe void ResetForm(ActionResetForm action)
		{
			Error.ThrowIfError(m_pDocument->ResetForm(action.PdfAction));
			GC.KeepAlive(this);
		}

		private unsafe delegate int SaveCall(char* path);

		private unsafe Task RunSave(string path, CancellationToken cancellationToken, IProgress<float> progress, SaveCall save)
		{
			return Task.Run(() =>
			{
				cancellationToken.ThrowIfCancellationRequested();
				fixed (char* pPath = path)
				{
					Error.ThrowIfError(save(pPath));
				}
				progress?.Report(1f);
				GC.KeepAlive(this);
			}, cancellationToken);
		}

		private unsafe int SaveInternal(char* path, bool incremental, bool flatten) => m_pDocument->Save(path, incremental, flatten);

		private unsafe int SaveEncryptedInternal(char* path, string userPassword, string ownerPassword, int permissions, bool encryptMetadata, CryptMethod method)
		{
			fixed (char* pUser = userPassword, pOwner = ownerPassword)
			{
				return m_pDocument->SaveEncrypted(path, pUser, pOwner, permissions, encryptMetadata, (int)method);
			}
		}

		private unsafe int SignInternal(char* path, byte[] certificate, bool certify, SigningInfo info, SignatureFormField field)
		{
			fixed (byte* pCertificate = certificate)
			{
				return m_pDocument->Sign(path, pCertificate, certificate.Length, certify, (int)info.Type, (int)info.DigestAlgorithm, field.PdfSignatureFormField());
			}
		}

		private unsafe int TimestampInternal(char* path, string url)
		{
			fixed (char* pUrl = url)
			{
				return m_pDocument->Timestamp(path, pUrl);
			}
		}

		private unsafe int SaveCopyInternal(char* path) => m_pDocument->SaveCopy(path);

		private unsafe int SaveRevisionInternal(char* path, int size) => m_pDocument->SaveRevision(path, size);
	}

	public partial class DocumentEnvironment
	{
		internal unsafe CPdfDocumentEnvironmentImpl* PdfEnvironment()
		{
			return m_pEnvironment;
		}
	}

	public partial class Page
	{
		/// <summary>The width of the page's content, in units of 1/72 inch times UserUnit.</summary>
		public unsafe double ContentWidth
		{
			get
			{
				double result = Module1.PageGetContentWidth(m_pPage);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double ContentHeight
		{
			get
			{
				double result = Module1.PageGetContentHeight(m_pPage);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>The size of the page's unit, in multiples of 1/72 inch.</summary>
		public unsafe double UserUnit
		{
			get
			{
				double result = Module1.PageGetUserUnit(m_pPage);
				GC.KeepAlive(this);
				return result;
			}
		}
	}
}
