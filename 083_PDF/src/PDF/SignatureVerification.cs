using System;
using System.Runtime.InteropServices;

namespace PDF
{
	// The half of Signature and Certificate that reads the engine's verification results.
	public partial class Signature
	{
		public unsafe SignatureStatus Status
		{
			get
			{
				var value = Module1.SignatureGetStatus(m_pSignature);
				GC.KeepAlive(this);
				return (SignatureStatus)value;
			}
		}
	}

	public partial class Certificate
	{
		/// <summary>
		/// Whether the certificate's revocation was checked during verification.
		/// </summary>
		public unsafe bool IsRevocationCheckPerformed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool value = Module1.CertificateIsRevocationCheckPerformed(m_pCertificate);
				GC.KeepAlive(this);
				return value;
			}
		}
	}
}
