using System;
using System.Threading;
using System.Threading.Tasks;

namespace PDF
{
	// The half of Signature, Certificate, TimeStamp and Document that the signatures panel and its
	// helper call: who signed, with which certificate and time stamp, how much of the file the
	// signature covers, and verifying the signatures.
	public partial class Signature
	{
		/// <summary>The signer's certificate; null when the signature carries none.</summary>
		public unsafe Certificate Certificate
		{
			get
			{
				CPdfCertificate* certificate = Module1.SignatureGetCertificate(m_pSignature);
				GC.KeepAlive(this);
				return certificate != null ? new Certificate(certificate) : null;
			}
		}

		/// <summary>The signature's time stamp; null when it has none.</summary>
		public unsafe TimeStamp TimeStamp
		{
			get
			{
				CPdfTimeStamp* timeStamp = Module1.SignatureGetTimeStamp(m_pSignature);
				GC.KeepAlive(this);
				return timeStamp != null ? new TimeStamp(timeStamp) : null;
			}
		}

		/// <summary>The name that the signature gives for its signer (the 'Name' key); null when none.</summary>
		public unsafe string SignerName
		{
			get
			{
				char* name = Module1.SignatureGetSignerName(m_pSignature);
				string result = name != null ? new string(name) : null;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>Whether the private key of the signer's certificate is on this machine.</summary>
		public unsafe bool HasPrivateKey
		{
			get
			{
				bool result = Module1.SignatureHasPrivateKey(m_pSignature);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>The number of bytes of the file that the signature covers: its revision's size.</summary>
		public unsafe int SignedContentSize
		{
			get
			{
				int result = Module1.SignatureGetSignedContentSize(m_pSignature);
				GC.KeepAlive(this);
				return result;
			}
		}
	}

	public partial class Certificate
	{
		internal unsafe Certificate(CPdfCertificate* certificate)
		{
			m_pCertificate = certificate;
		}

		/// <summary>The value of an attribute of the certificate's subject (e.g. "CN"); null when it has none.</summary>
		public unsafe string GetSubjectAttribute(string name)
		{
			char* value;
			fixed (char* pName = name)
			{
				value = Module1.CertificateGetSubjectAttribute(m_pCertificate, pName);
			}
			string result = value != null ? new string(value) : null;
			GC.KeepAlive(this);
			return result;
		}
	}

	public partial class TimeStamp
	{
		internal unsafe TimeStamp(CPdfTimeStamp* timeStamp)
		{
			m_pTimeStamp = timeStamp;
		}

		/// <summary>The time stamp authority's certificate; null when it carries none.</summary>
		public unsafe Certificate Certificate
		{
			get
			{
				CPdfCertificate* certificate = Module1.TimeStampGetCertificate(m_pTimeStamp);
				GC.KeepAlive(this);
				return certificate != null ? new Certificate(certificate) : null;
			}
		}
	}

	public partial class Document
	{
		/// <summary>The size of the file as it was opened, before any change.</summary>
		public unsafe long OriginalFileSize
		{
			get
			{
				long result = m_pDocument != null ? m_pDocument->GetOriginalFileSize() : 0;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>Verifies the signature at index (of Signatures); the signatures' status changes with it.</summary>
		public unsafe Task VerifySignature(int index, SignatureValidationTime validationTime, bool performRevocationChecks, CancellationToken cancellationToken)
		{
			return Task.Run(() =>
			{
				cancellationToken.ThrowIfCancellationRequested();
				Error.ThrowIfError(Module1.DocumentVerifySignature(m_pDocument, (uint)index, (int)validationTime, performRevocationChecks));
				GC.KeepAlive(this);
				RaiseSignaturesChanged(this, EventArgs.Empty);
			}, cancellationToken);
		}

		/// <summary>Verifies every signature in turn, reporting the share done.</summary>
		public Task VerifySignatures(SignatureValidationTime validationTime, bool performRevocationChecks, CancellationToken cancellationToken, IProgress<float> progress)
		{
			return Task.Run(async () =>
			{
				int count = Signatures.Count;
				for (int i = 0; i < count; i++)
				{
					await VerifySignature(i, validationTime, performRevocationChecks, cancellationToken);
					progress?.Report((i + 1) / (float)count);
				}
			}, cancellationToken);
		}
	}
}
