using System;

namespace PDF
{
	// The half of Certificate that the certificate chain dialog (118's CertificateChainDialog) reads:
	// each hands its arguments to the engine and turns the engine's answer into the wrapper's types.
	public partial class Certificate
	{
		/// <summary>The value of an attribute of the certificate's issuer (e.g. "CN"); null when it has none.</summary>
		public unsafe string GetIssuerAttribute(string name)
		{
			char* value;
			fixed (char* pName = name)
			{
				value = Module1.CertificateGetIssuerAttribute(m_pCertificate, pName);
			}
			string result = value != null ? new string(value) : null;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>The start of the certificate's validity (UTC).</summary>
		public unsafe DateTime ValidFrom => ReadTime(0);

		/// <summary>The end of the certificate's validity (UTC).</summary>
		public unsafe DateTime ValidTo => ReadTime(1);

		/// <summary>The time that the certificate's chain was checked at (UTC).</summary>
		public unsafe DateTime ValidationTime => ReadTime(2);

		/// <summary>The certificate that issued this one; null for a root or when the chain does not hold it.</summary>
		public unsafe Certificate IssuerCertificate
		{
			get
			{
				CPdfCertificate* issuer = Module1.CertificateGetIssuerCertificate(m_pCertificate);
				GC.KeepAlive(this);
				return issuer != null ? new Certificate(issuer) : null;
			}
		}

		/// <summary>The certificate as its DER encoding holds it.</summary>
		public unsafe byte[] Data
		{
			get
			{
				byte* data = null;
				int size = 0;
				Error.ThrowIfError(Module1.CertificateGetData(m_pCertificate, &data, &size));
				var buffer = new byte[size];
				if (size > 0)
					System.Runtime.InteropServices.Marshal.Copy((IntPtr)data, buffer, 0, size);
				GC.KeepAlive(this);
				return buffer;
			}
		}

		/// <summary>One of the certificate's times, as the engine gives it (seconds since 1970, UTC).</summary>
		private unsafe DateTime ReadTime(int which)
		{
			long seconds = Module1.CertificateGetTime(m_pCertificate, which);
			GC.KeepAlive(this);
			return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
		}
	}
}
