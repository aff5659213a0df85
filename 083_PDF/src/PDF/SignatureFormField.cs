using System;
using System.Runtime.CompilerServices;

namespace PDF;

/// <summary>
/// The native signature field is stored as a form-field pointer in the base and cast back on each
/// access.
/// </summary>
public class SignatureFormField : FormField
{
	internal unsafe CPdfSignatureFormField* PdfSignatureFormField()
	{
		return (CPdfSignatureFormField*)PdfFormField();
	}

	public unsafe SignatureFormField(Document document, CPdfSignatureFormField* field)
		: base(document, (CPdfFormField*)field)
	{
	}

	public unsafe FieldsLockAction LockAction
	{
		get
		{
			CPdfSignatureReference.TFieldLockAction result = Module1.iyh((CPdfSignatureFormField*)PdfFormField());
			GC.KeepAlive(this);
			// The native lock action is cast straight to FieldsLockAction, so the two enums must
			// keep the same numeric values.
			return (FieldsLockAction)result;
		}
		set
		{
			Error.ThrowIfError(Module1.iyg((CPdfSignatureFormField*)PdfFormField(), (CPdfSignatureReference.TFieldLockAction)value));
			GC.KeepAlive(this);
		}
	}
}
