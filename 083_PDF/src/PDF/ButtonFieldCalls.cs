using System;
using System.Collections.Generic;

namespace PDF
{
	// The halves of the wrapper's form fields that 119's check box and radio button insert
	// handlers call: each hands its arguments to the engine and turns its error code into PDF.Error.

	public partial class FormField
	{
		/// <summary>
		/// The field's own name: the last part of its full name.
		/// </summary>
		public unsafe string PartialName
		{
			get
			{
				char* name = Module1.FormFieldGetPartialName(m_pField);
				GC.KeepAlive(this);
				return name == null ? null : new string(name);
			}
		}

		/// <summary>
		/// The value that a reset of the form gives the field.
		/// </summary>
		public unsafe string DefaultValue
		{
			get
			{
				char* value = Module1.FormFieldGetDefaultValue(m_pField);
				GC.KeepAlive(this);
				return value == null ? null : new string(value);
			}
			set
			{
				fixed (char* pValue = value)
				{
					Error.ThrowIfError(Module1.FormFieldSetDefaultValue(m_pField, pValue));
				}
				GC.KeepAlive(this);
			}
		}
	}

	public partial class ButtonFormField
	{
		/// <summary>
		/// The name of the "on" appearance state of each of the field's widgets, in widget order.
		/// </summary>
		public unsafe IEnumerable<string> GetWidgetAppearancesStateOn()
		{
			var names = new List<string>();
			uint count = Module1.FormFieldGetWidgetsCount(PdfFormField());
			for (uint i = 0; i < count; i++)
			{
				char* name = Module1.ButtonFieldGetWidgetAppearanceStateOn(PdfButtonField(), i);
				if (name != null)
					names.Add(new string(name));
			}
			GC.KeepAlive(this);
			return names;
		}
	}
}
