using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PDF
{
	// The halves of the wrapper's form fields that 065's WidgetEditView hands on to the form field properties' option
	// pages (092's WidgetOptions view models): each hands its arguments to the engine and turns its error code into
	// PDF.Error.

	public partial class ChoiceFormField
	{
		/// <summary>
		/// The names that the field's options show, in their order.
		/// </summary>
		public unsafe IList<string> Options
		{
			get
			{
				var names = new List<string>();
				ulong count = Module1.ChoiceFieldGetOptionsCount(PdfChoiceField());
				for (ulong i = 0; i < count; i++)
				{
					char* name = Module1.ChoiceFieldGetOptionName(PdfChoiceField(), i);
					names.Add(name == null ? string.Empty : new string(name));
				}
				GC.KeepAlive(this);
				return names;
			}
		}

		/// <summary>
		/// The value that the option at index exports; null where it exports its name.
		/// </summary>
		public unsafe string GetOptionExportValue(int index)
		{
			char* value = Module1.ChoiceFieldGetOptionExportValue(PdfChoiceField(), (ulong)index);
			GC.KeepAlive(this);
			return value == null ? null : new string(value);
		}

		/// <summary>
		/// Gives the option at index a new name and export value (null: it exports its name).
		/// </summary>
		public unsafe void SetOption(int index, string name, string exportValue)
		{
			fixed (char* pName = name)
			fixed (char* pExportValue = exportValue)
			{
				Error.ThrowIfError(Module1.ChoiceFieldSetOption(PdfChoiceField(), (ulong)index, pName, pExportValue));
			}
			GC.KeepAlive(this);
		}
	}

	public partial class SignatureFormField
	{
		/// <summary>
		/// Makes names the fields that signing the field locks.
		/// </summary>
		public unsafe void SetLockFieldNames(IEnumerable<string> names)
		{
			Error.ThrowIfError(Module1.SignatureFormFieldClearLockFields(PdfSignatureFormField()));
			foreach (string name in names)
			{
				fixed (char* pName = name)
				{
					Error.ThrowIfError(Module1.SignatureFormFieldAddLockField(PdfSignatureFormField(), pName));
				}
			}
			GC.KeepAlive(this);
		}
	}

	public partial class Form
	{
		/// <summary>
		/// The full names of the form's fields.
		/// </summary>
		public unsafe IList<string> GetFieldNames()
		{
			var names = new List<string>();
			ulong count = Module1.FormGetFieldsCount(m_pForm);
			for (ulong i = 0; i < count; i++)
			{
				char* name = Module1.FormGetFieldName(m_pForm, i);
				if (name != null)
					names.Add(new string(name));
			}
			GC.KeepAlive(this);
			return names;
		}
	}

	public partial class WidgetAnnotation
	{
		/// <summary>
		/// Whether a check box or radio button is on (shows its "on" appearance state).
		/// </summary>
		public unsafe bool IsChecked
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = Module1.WidgetAnnotationGetChecked((CPdfWidgetAnnotation*)m_pAnnotation);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Error.ThrowIfError(Module1.WidgetAnnotationSetChecked((CPdfWidgetAnnotation*)m_pAnnotation, value));
				GC.KeepAlive(this);
			}
		}
	}
}
