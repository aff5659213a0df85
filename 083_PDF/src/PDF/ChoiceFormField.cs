/*
 * Exposes a native choice field through the FormField base, toggling its flag bits and editing its
 * option list. Each boolean getter asks Module1.izf about one mask and reports true only when the
 * result equals the whole mask. Each setter hands Module1.ize that mask plus either 0 or the mask
 * itself. Option methods cast the field pointer to CPdfChoiceField* and convert indices from int
 * to ulong, so a negative index arrives as a very large value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PDF;

public partial class ChoiceFormField : FormField
{
	/// <summary>
	/// The choice field is upcast for the base class; PdfChoiceField and the option methods cast it
	/// back, relying on the pointer given here.
	/// </summary>
	public unsafe ChoiceFormField(Document document, CPdfChoiceField* field)
		: base(document, (CPdfFormField*)field)
	{
	}

	public unsafe CPdfChoiceField* PdfChoiceField()
	{
		return (CPdfChoiceField*)PdfFormField();
	}

	public unsafe bool IsCombo
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.izf(PdfFormField(), 131072) == 131072;
			GC.KeepAlive(this);
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			int flags;
			if (!value)
			{
				flags = 0;
			}
			else
			{
				flags = 131072;
			}
			Module1.ize(PdfFormField(), 131072, flags);
			GC.KeepAlive(this);
		}
	}

	public unsafe bool IsEditable
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// 393216 is 131072 + 262144, the masks of IsCombo and IsEditComboTextAllowed, so this
			// is true only when both bits are reported; there is no setter.
			bool result = Module1.izf(PdfFormField(), 393216) == 393216;
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe bool IsMultiSelect
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.izf(PdfFormField(), 2097152) == 2097152;
			GC.KeepAlive(this);
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			int flags;
			if (!value)
			{
				flags = 0;
			}
			else
			{
				flags = 2097152;
			}
			Module1.ize(PdfFormField(), 2097152, flags);
			GC.KeepAlive(this);
		}
	}

	public unsafe bool CommitOnSelectionChange
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// Reads the same mask, 67108864, as IsCommitOnSelect, so the two properties always
			// agree; only IsCommitOnSelect can change it.
			bool result = Module1.izf(PdfFormField(), 67108864) == 67108864;
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe bool IsCommitOnSelect
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.izf(PdfFormField(), 67108864) == 67108864;
			GC.KeepAlive(this);
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			int flags;
			if (!value)
			{
				flags = 0;
			}
			else
			{
				flags = 67108864;
			}
			Module1.ize(PdfFormField(), 67108864, flags);
			GC.KeepAlive(this);
		}
	}

	public unsafe bool IsSortItems
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.izf(PdfFormField(), 524288) == 524288;
			GC.KeepAlive(this);
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			int flags;
			if (!value)
			{
				flags = 0;
			}
			else
			{
				flags = 524288;
			}
			Module1.ize(PdfFormField(), 524288, flags);
			GC.KeepAlive(this);
		}
	}

	public unsafe bool IsEditComboTextAllowed
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.izf(PdfFormField(), 262144) == 262144;
			GC.KeepAlive(this);
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			int flags;
			if (!value)
			{
				flags = 0;
			}
			else
			{
				flags = 262144;
			}
			Module1.ize(PdfFormField(), 262144, flags);
			GC.KeepAlive(this);
		}
	}

	public unsafe void MoveOption(int fromIndex, int toIndex)
	{
		// Both indices are converted to ulong before the native move.
		Error.ThrowIfError(Module1.jcl((CPdfChoiceField*)PdfFormField(), (ulong)fromIndex, (ulong)toIndex));
		GC.KeepAlive(this);
	}

	public unsafe void ClearOptions()
	{
		Error.ThrowIfError(Module1.jck((CPdfChoiceField*)PdfFormField()));
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool IsOptionSelected(int option)
	{
		bool result = Module1.jch((CPdfChoiceField*)PdfFormField(), (ulong)option);
		GC.KeepAlive(this);
		return result;
	}

	public int AddOption(string name)
	{
		// Delegates to the two-argument overload with null as the second argument and returns its
		// result.
		return AddOption(name, null);
	}

	public unsafe void DeleteOption(int index)
	{
		Error.ThrowIfError(Module1.jcr((CPdfChoiceField*)PdfFormField(), (ulong)index));
		GC.KeepAlive(this);
	}
}
