using System;
using System.Runtime.InteropServices;

namespace PDF
{
	// The halves of the wrapper's classes that 065's WidgetEditView (a form field's design view)
	// calls: each hands its arguments to the engine and turns the engine's error code into an Error.

	/// <summary>
	/// The kinds of form field that Form.AddField creates.
	/// </summary>
	public enum FormFieldType
	{
		Text,
		Button,
		Choice,
		Signature
	}

	public partial class Form
	{
		/// <summary>
		/// The field of the given full name; null when the form has none.
		/// </summary>
		public unsafe FormField FindField(string name)
		{
			CPdfFormField* field = null;
			fixed (char* pName = name)
			{
				Error.ThrowIfError(Module1.FormFindFieldByName(m_pForm, pName, &field));
			}
			GC.KeepAlive(this);
			return FormField.FromNative(m_document, field);
		}

		public FormField AddField(FormFieldType type, string name)
		{
			switch (type)
			{
				case FormFieldType.Text: return AddField<TextFormField>(name);
				case FormFieldType.Button: return AddField<ButtonFormField>(name);
				case FormFieldType.Choice: return AddField<ChoiceFormField>(name);
				default: return AddField<SignatureFormField>(name);
			}
		}

		/// <summary>
		/// Gives the field a new full name, moving it in the form's field tree.
		/// </summary>
		public unsafe void MoveField(FormField field, string name)
		{
			fixed (char* pName = name)
			{
				Error.ThrowIfError(Module1.FormMoveField(m_pForm, field.PdfFormField(), pName));
			}
			GC.KeepAlive(this);
		}
	}

	public partial class FormField
	{
		public unsafe string FullName
		{
			get
			{
				char* name = Module1.FormFieldGetFullName(m_pField);
				GC.KeepAlive(this);
				return name == null ? null : new string(name);
			}
		}

		public unsafe int WidgetsCount
		{
			get
			{
				int count = (int)Module1.FormFieldGetWidgetsCount(m_pField);
				GC.KeepAlive(this);
				return count;
			}
		}
	}

	public partial class WidgetAnnotation
	{
		/// <summary>
		/// The native widget's kind: 0 unknown, 1 text, 2 push button, 3 check box, 4 radio button,
		/// 5 combo box, 6 list box, 7 signature.
		/// </summary>
		private unsafe int Kind
		{
			get
			{
				int kind = Module1.WidgetAnnotationGetKind((CPdfWidgetAnnotation*)m_pAnnotation);
				GC.KeepAlive(this);
				return kind;
			}
		}

		public bool IsUnknown => Kind == 0;

		public bool IsTextWidget => Kind == 1;

		public bool IsPushButtonWidget => Kind == 2;

		public bool IsButtonWidget => Kind >= 2 && Kind <= 4;

		public bool IsComboWidget => Kind == 5;

		public bool IsListWidget => Kind == 6;

		public bool IsSignatureWidget => Kind == 7;

		/// <summary>
		/// Null when the widget has no background colour; setting null clears it.
		/// </summary>
		public unsafe Rgb? BackgroundColor
		{
			get
			{
				uint packed;
				bool has = Module1.WidgetAnnotationGetBackgroundColor((CPdfWidgetAnnotation*)m_pAnnotation, &packed);
				GC.KeepAlive(this);
				return has ? new Rgb(packed) : (Rgb?)null;
			}
			set
			{
				if (value.HasValue)
					SetBackgroundColor(value.Value);
				else
					ClearBackgroundColor();
			}
		}

		public unsafe Rgb? BorderColor
		{
			get
			{
				uint packed;
				bool has = Module1.WidgetAnnotationGetBorderColor((CPdfWidgetAnnotation*)m_pAnnotation, &packed);
				GC.KeepAlive(this);
				return has ? new Rgb(packed) : (Rgb?)null;
			}
			set
			{
				if (value.HasValue)
					SetBorderColor(value.Value);
				else
					ClearBorderColor();
			}
		}

		/// <summary>
		/// The name of a check box's or radio button's "on" appearance state.
		/// </summary>
		public unsafe string AppearanceStateOn
		{
			get
			{
				char* name = Module1.WidgetAnnotationGetAppearanceStateOn((CPdfWidgetAnnotation*)m_pAnnotation);
				GC.KeepAlive(this);
				return name == null ? null : new string(name);
			}
			set
			{
				fixed (char* pName = value)
				{
					Error.ThrowIfError(Module1.WidgetAnnotationSetAppearanceStateOn((CPdfWidgetAnnotation*)m_pAnnotation, pName));
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// A push button's caption.
		/// </summary>
		public unsafe string NormalCaption
		{
			get
			{
				char* caption = Module1.WidgetAnnotationGetNormalCaption((CPdfWidgetAnnotation*)m_pAnnotation);
				GC.KeepAlive(this);
				return caption == null ? null : new string(caption);
			}
			set
			{
				fixed (char* pCaption = value)
				{
					Error.ThrowIfError(Module1.WidgetAnnotationSetNormalCaption((CPdfWidgetAnnotation*)m_pAnnotation, pCaption));
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Sets a push button's icon to the form XObject of the given id.
		/// </summary>
		public unsafe void SetPushButtonIcon(ObjectId id)
		{
			Error.ThrowIfError(Module1.WidgetAnnotationSetPushButtonIcon((CPdfWidgetAnnotation*)m_pAnnotation, id.mObject, id.mGeneration));
			GC.KeepAlive(this);
		}

		public unsafe void ClearPushButtonIcon()
		{
			Error.ThrowIfError(Module1.WidgetAnnotationSetPushButtonIcon((CPdfWidgetAnnotation*)m_pAnnotation, 0, 0));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The rotation of the widget's content in degrees, counter-clockwise.
		/// </summary>
		public unsafe int ContentRotation
		{
			get
			{
				int rotation = Module1.WidgetAnnotationGetContentRotation((CPdfWidgetAnnotation*)m_pAnnotation);
				GC.KeepAlive(this);
				return rotation;
			}
			set
			{
				Error.ThrowIfError(Module1.WidgetAnnotationSetContentRotation((CPdfWidgetAnnotation*)m_pAnnotation, value));
				GC.KeepAlive(this);
			}
		}
	}

	public partial class Page
	{
		/// <summary>
		/// The rotation in degrees that the page gives the annotation's appearance (the page's
		/// rotation, unless the annotation's flags keep it upright).
		/// </summary>
		public unsafe int AnnotationRotation(Annotation annotation)
		{
			int rotation = Module1.PageGetAnnotationRotation(m_pPage, annotation.PdfAnnotation());
			GC.KeepAlive(this);
			return rotation;
		}
	}
}
