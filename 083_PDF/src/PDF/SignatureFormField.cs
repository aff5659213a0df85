/*
 * Wraps a native signature field, reading its widget references, its signature and the fields
 * named by its lock action. Each getter builds a new managed collection or object on every read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace PDF;

public partial class SignatureFormField : FormField
{
	internal unsafe CPdfSignatureFormField* PdfSignatureFormField()
	{
		return (CPdfSignatureFormField*)PdfFormField();
	}

	public unsafe SignatureFormField(Document document, CPdfSignatureFormField* field)
		: base(document, (CPdfFormField*)field)
	{
	}

	/// <summary>
	/// The references of the field's widget annotations.
	/// </summary>
	public unsafe IReadOnlyList<ObjectId> WidgetIds
	{
		get
		{
			var ids = new List<ObjectId>();
			// The widget count is read once. Each ObjectId is then filled through pointers to its
			// two fields, and each native status goes through Error.ThrowIfError.
			uint count = Module1.FormFieldGetWidgetsCount(PdfFormField());
			for (uint i = 0; i < count; i++)
			{
				ObjectId id;
				Error.ThrowIfError(Module1.FormFieldGetWidgetId(PdfFormField(), i, &id.mObject, &id.mGeneration));
				ids.Add(id);
			}
			GC.KeepAlive(this);
			return ids;
		}
	}

	/// <summary>
	/// The signature that the field holds; null while it is unsigned.
	/// </summary>
	public unsafe Signature Signature
	{
		get
		{
			CPdfSignature* signature = null;
			Error.ThrowIfError(Module1.SignatureFormFieldGetSignature(PdfSignatureFormField(), &signature));
			GC.KeepAlive(this);
			// A null native signature yields null rather than an empty Signature wrapper.
			return signature != null ? Signature.Create(signature) : null;
		}
	}

	public unsafe bool HasLockAction
	{
		get
		{
			bool result = PdfSignatureFormField()->HasLockAction();
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// The names of the fields that the lock action names.
	/// </summary>
	public unsafe IList<string> LockFieldNames
	{
		get
		{
			var names = new List<string>();
			CPdfSignatureFormField* pField = PdfSignatureFormField();
			ulong count = pField->GetLockFieldCount();
			for (ulong i = 0; i < count; i++)
			{
				// new string copies each null-terminated native name into a managed string, so the
				// returned list holds no pointers into native memory.
				names.Add(new string(pField->GetLockFieldName(i)));
			}
			GC.KeepAlive(this);
			return names;
		}
	}

	public unsafe FieldsLockAction LockAction
	{
		get
		{
			// The native lock action is cast to FieldsLockAction without validation.
			CPdfSignatureReference.TFieldLockAction result = Module1.iyh((CPdfSignatureFormField*)PdfFormField());
			GC.KeepAlive(this);
			return (FieldsLockAction)result;
		}
		set
		{
			Error.ThrowIfError(Module1.iyg((CPdfSignatureFormField*)PdfFormField(), (CPdfSignatureReference.TFieldLockAction)value));
			GC.KeepAlive(this);
		}
	}
}
