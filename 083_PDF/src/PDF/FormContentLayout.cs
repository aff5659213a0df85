/*
 * Declares a hash-signing contract and wraps a native form-content layout pointer, passing it to
 * LayoutRoot as a root pointer and reading it back through a cast.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PDF;

public interface ISigner
{
	byte[] SignHash(byte[] hashArray, EncryptAlgorithm encryptAlgorithm, DigestAlgorithm digestAlogrithm);

	byte[] ExportCertificate();
}

[StructLayout(LayoutKind.Sequential, Size = 576)]
[NativeCppClass]
internal struct CPdfFormContentLayout
{
}

public partial class FormContentLayout : LayoutRoot
{
	internal unsafe FormContentLayout(CPdfFormContentLayout* layout)
		: base((CPdfLayoutRoot*)layout)
	{
	}

	private Document mDocument;

	/// <summary>
	/// Valid only because the constructor handed this same pointer to the base, so casting it back
	/// restores the original type.
	/// </summary>
	internal unsafe CPdfFormContentLayout* PdfFormContentLayout => (CPdfFormContentLayout*)(void*)base.PdfLayoutElement;
}
