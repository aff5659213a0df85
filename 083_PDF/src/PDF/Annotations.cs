/*
 * Wraps native PDF annotations, number formats and measures in managed classes that each hold a
 * raw native pointer and forward most members to Module1 functions. Annotation keeps a Document
 * and one CPdfAnnotation pointer. Each subclass reinterprets that same pointer as its own native
 * type, so the wrapper class must match the kind of native annotation. Native results that are
 * status codes pass through Error.ThrowIfError, and GC.KeepAlive(this) follows the native calls so
 * the wrapper stays reachable until they return. Dispose releases the native object through
 * FreeAnnotation, FreeNumberFormat or FreeMeasure.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PDF;

public partial class Annotation : IComparable, IDisposable
{
	public enum AppearanceMode
	{
		Normal,
		Rollover,
		Down
	}

	/// <summary>
	/// Document held alongside the pointer; WidgetAnnotation.Field hands it to FormField.FromNative
	/// when it wraps the widget's field.
	/// </summary>
	protected Document m_document;

	/// <summary>
	/// Native annotation behind every member; subclasses cast it to their own native type, and
	/// Equals and CompareTo compare its address.
	/// </summary>
	protected unsafe CPdfAnnotation* m_pAnnotation;

	[return: MarshalAs(UnmanagedType.U1)]
	public override unsafe bool Equals(object other)
	{
		// Only wrappers of exactly the same runtime type can be equal, so a WidgetAnnotation and
		// an Annotation over one pointer are unequal. Same-type wrappers are equal when they share
		// the native pointer, even if they are separate objects.
		if (other != null && other.GetType() == GetType())
		{
			return m_pAnnotation == ((Annotation)other).m_pAnnotation;
		}
		GC.KeepAlive(this);
		return false;
	}

	[SpecialName]
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool op_Equality(Annotation l, Annotation r)
	{
		// Two nulls are equal, a null left operand never equals a non-null right one, and
		// otherwise the result is l.Equals(r).
		if ((object)l == null)
		{
			return (object)r == null;
		}
		return l.Equals(r);
	}

	private void InvokeFreeAnnotation()
	{
		FreeAnnotation();
	}

	public void CheckType(CPdfAnnotation.TType type)
	{
	}

	/// <summary>
	/// The reference of the annotation's object in the document.
	/// </summary>
	public unsafe ObjectId Id
	{
		get
		{
			ObjectId id;
			// Copies the two native numbers into a fresh ObjectId value on each read; nothing is
			// cached.
			id.mObject = m_pAnnotation->GetObjectNumber();
			id.mGeneration = m_pAnnotation->GetGenerationNumber();
			GC.KeepAlive(this);
			return id;
		}
	}

	public unsafe bool HasReservedId
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.iyd(m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe bool IsMaskedAsQuickSign
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.iyc(m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe void MarkAsQuickSign()
	{
		Module1.iyb(m_pAnnotation);
		GC.KeepAlive(this);
	}

	public unsafe bool HasDownAppearance
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.iya(m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe bool IsVisible
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.ixz(m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe bool IsFocused
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.ixy(m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe bool IsLocked
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.ixx(m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			Module1.ixw(m_pAnnotation, value);
			GC.KeepAlive(this);
		}
	}

	public unsafe void Serialize()
	{
		Error.ThrowIfError(Module1.ixv(m_pAnnotation));
		GC.KeepAlive(this);
	}

	public unsafe void Reload(Page page)
	{
		// A null page is not rejected; it reaches the native reload call as a null page pointer.
		CPdfPage* pPage = null;
		if (page != null)
		{
			pPage = page.PdfPage();
		}
		Error.ThrowIfError(Module1.its(m_pAnnotation, pPage));
		GC.KeepAlive(this);
	}

	public unsafe void Focus()
	{
		Error.ThrowIfError(Module1.ixu(m_pAnnotation));
		GC.KeepAlive(this);
	}

	public unsafe void SetColor(byte r, byte g, byte b)
	{
		// Takes three 0–255 channel bytes; ClearColor uses its own native call rather than a
		// special channel value.
		Module1.ixs(m_pAnnotation, r, g, b);
		GC.KeepAlive(this);
	}

	public unsafe void ClearColor()
	{
		Module1.ixr(m_pAnnotation);
		GC.KeepAlive(this);
	}

	public unsafe CPdfAnnotation* PdfAnnotation()
	{
		// Returns the raw pointer with no GC.KeepAlive, so the caller must keep this wrapper
		// alive, and not dispose it, while using the pointer.
		return m_pAnnotation;
	}

	public unsafe AnnotationFlags Flags
	{
		get
		{
			// The native int is cast straight to AnnotationFlags; C# enum casts do not validate,
			// so bits with no named member survive the round trip.
			int result = Module1.ixq(m_pAnnotation);
			GC.KeepAlive(this);
			return (AnnotationFlags)result;
		}
		set
		{
			Module1.ixp(m_pAnnotation, (int)value);
			GC.KeepAlive(this);
		}
	}

	public unsafe AnnotationBorderStyle BorderStyle
	{
		get
		{
			CPdfAnnotation.TBorderStyle result = Module1.ixn(m_pAnnotation);
			GC.KeepAlive(this);
			return (AnnotationBorderStyle)result;
		}
		set
		{
			// Unlike the Flags setter, this setter routes the native result through
			// Error.ThrowIfError.
			Error.ThrowIfError(Module1.ixm(m_pAnnotation, (CPdfAnnotation.TBorderStyle)value));
			GC.KeepAlive(this);
		}
	}

	public unsafe bool HasValidAppearanceStream
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.ixl(m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// Being a byte, the value is limited to 0 through 255; it passes to and from the native side
	/// with no scaling in this layer.
	/// </summary>
	public unsafe byte StrokeOpacity
	{
		get
		{
			byte result = Module1.ixk(m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.ixj(m_pAnnotation, value);
			GC.KeepAlive(this);
		}
	}

	public unsafe byte FillOpacity
	{
		get
		{
			byte result = Module1.ixi(m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.ixh(m_pAnnotation, value);
			GC.KeepAlive(this);
		}
	}

	public virtual unsafe int CompareTo(object other)
	{
		// A null or non-Annotation argument counts as a null pointer, so any wrapper with a
		// non-null pointer sorts after it: CompareTo("text") returns 1.
		CPdfAnnotation* otherAnnotation = null;
		if (other != null && typeof(Annotation).IsInstanceOfType(other))
		{
			otherAnnotation = ((Annotation)other).m_pAnnotation;
		}
		// Orders by native address. IsInstanceOfType accepts subclasses, so unlike Equals this
		// returns 0 for a WidgetAnnotation and an Annotation sharing one pointer.
		if (m_pAnnotation < otherAnnotation)
		{
			return -1;
		}
		if (m_pAnnotation > otherAnnotation)
		{
			return 1;
		}
		return 0;
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// FreeAnnotation runs on both paths, so the native object is released whether disposing is
		// true or false.
		if (disposing)
		{
			FreeAnnotation();
			return;
		}
		FreeAnnotation();
	}

	public void Dispose()
	{
		Dispose(true);
		// Called after the native object has been freed, so the runtime does not also run a
		// finalizer for this wrapper.
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}
public partial class WidgetAnnotation : Annotation
{
	/// <summary>
	/// Every WidgetAnnotation member casts m_pAnnotation to CPdfWidgetAnnotation*, so the pointer
	/// passed here must be a widget annotation.
	/// </summary>
	public unsafe WidgetAnnotation(Document document, CPdfAnnotation* annotation)
		: base(document, annotation)
	{
	}

	public unsafe CPdfWidgetAnnotation* Widget()
	{
		return (CPdfWidgetAnnotation*)m_pAnnotation;
	}

	public unsafe FormField Field
	{
		get
		{
			CPdfFormField* pField = Module1.WidgetAnnotationGetField((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			// The widget's native field is wrapped by FormField.FromNative together with the
			// document stored in the base class.
			return FormField.FromNative(m_document, pField);
		}
		set
		{
			// Assigning null sends a null field pointer to the native call.
			CPdfFormField* pField = null;
			if (value != null)
			{
				pField = value.PdfFormField();
			}
			Error.ThrowIfError(Module1.ixf((CPdfWidgetAnnotation*)m_pAnnotation, pField));
			GC.KeepAlive(this);
		}
	}

	public unsafe bool IsRadioButtonWidget
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.fvn((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe bool IsCheckBoxWidget
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.fvm((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe AnnotationHighlightMode HighlightMode
	{
		get
		{
			CPdfAnnotationAppearanceBase.THighlightMode result = Module1.ixc((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return (AnnotationHighlightMode)result;
		}
		set
		{
			Module1.ixb((CPdfWidgetAnnotation*)m_pAnnotation, (CPdfAnnotationAppearanceBase.THighlightMode)value);
			GC.KeepAlive(this);
		}
	}

	public unsafe void Click()
	{
		Error.ThrowIfError(Module1.ixa((CPdfWidgetAnnotation*)m_pAnnotation));
		GC.KeepAlive(this);
	}

	public unsafe int ContentLength
	{
		get
		{
			int result = (int)Module1.isa((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe void ScrollToMakeCaretVisible(int offset, [MarshalAs(UnmanagedType.U1)] bool keepAtCurrentLine)
	{
		// The offset is converted from int to ulong; in the default unchecked context a negative
		// offset wraps, so -1 arrives as ulong.MaxValue.
		Error.ThrowIfError(Module1.irc((CPdfWidgetAnnotation*)m_pAnnotation, (ulong)offset, keepAtCurrentLine));
		GC.KeepAlive(this);
	}

	public unsafe double TextBoxContentWidth
	{
		get
		{
			double result = Module1.iwz((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe double TextBoxContentHeight
	{
		get
		{
			double result = Module1.iwy((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe bool Expanded
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.irb((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe int OptionsCount
	{
		get
		{
			int result = (int)Module1.iwx((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe void SelectOption(int option)
	{
		// The index is converted to ulong as in ScrollToMakeCaretVisible, so a negative index
		// reaches the native side as a huge value.
		Error.ThrowIfError(Module1.irp((CPdfWidgetAnnotation*)m_pAnnotation, (ulong)option));
		GC.KeepAlive(this);
	}

	public unsafe void DeselectOption(int option)
	{
		Error.ThrowIfError(Module1.irn((CPdfWidgetAnnotation*)m_pAnnotation, (ulong)option));
		GC.KeepAlive(this);
	}

	public unsafe void ClearSelection()
	{
		Error.ThrowIfError(Module1.irm((CPdfWidgetAnnotation*)m_pAnnotation));
		GC.KeepAlive(this);
	}

	public unsafe int HighlightedOption
	{
		set
		{
			Error.ThrowIfError(Module1.irl((CPdfWidgetAnnotation*)m_pAnnotation, (ulong)value));
			GC.KeepAlive(this);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool IsOptionSelected(int option)
	{
		bool result = Module1.irj((CPdfWidgetAnnotation*)m_pAnnotation, (ulong)option);
		GC.KeepAlive(this);
		return result;
	}

	public unsafe void ScrollToMakeOptionVisible(int option)
	{
		Error.ThrowIfError(Module1.iri((CPdfWidgetAnnotation*)m_pAnnotation, (ulong)option));
		GC.KeepAlive(this);
	}

	public unsafe int TopOption
	{
		get
		{
			int result = (int)Module1.irh((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe int BottomOption
	{
		get
		{
			int result = (int)Module1.irg((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe Action Action
	{
		get
		{
			CPdfAction* action = Module1.WidgetAnnotationGetAction((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return Action.FromNative(action);
		}
		set
		{
			// A null action is forwarded as a null native action; otherwise the action's PdfAction
			// pointer is passed.
			if (value == null)
			{
				Error.ThrowIfError(Module1.isc((CPdfWidgetAnnotation*)m_pAnnotation, null));
			}
			else
			{
				Error.ThrowIfError(Module1.isc((CPdfWidgetAnnotation*)m_pAnnotation, value.PdfAction));
			}
			GC.KeepAlive(this);
		}
	}

	public unsafe RichTextStyle GetDefaultStyle()
	{
		// A new RichTextStyle is created and filled by the native call through its PdfStyle
		// pointer, so each call returns a separate object.
		RichTextStyle richTextStyle = new RichTextStyle();
		Error.ThrowIfError(Module1.ira((CPdfWidgetAnnotation*)m_pAnnotation, richTextStyle.PdfStyle()));
		GC.KeepAlive(this);
		return richTextStyle;
	}

	public unsafe void SetDefaultStyle(RichTextStyle value)
	{
		// A null value throws NullReferenceException at value.PdfStyle() before anything reaches
		// the native side.
		Error.ThrowIfError(Module1.iqz((CPdfWidgetAnnotation*)m_pAnnotation, value.PdfStyle()));
		GC.KeepAlive(this);
	}

	public unsafe bool SupportsUndo
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.iqm((CPdfWidgetAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			Error.ThrowIfError(Module1.iql((CPdfWidgetAnnotation*)m_pAnnotation, value));
			GC.KeepAlive(this);
		}
	}

	public unsafe void SetBorderColor(Rgb rgb)
	{
		Error.ThrowIfError(Module1.iwv((CPdfWidgetAnnotation*)m_pAnnotation, rgb));
		GC.KeepAlive(this);
	}

	public unsafe void ClearBorderColor()
	{
		Error.ThrowIfError(Module1.iwu((CPdfWidgetAnnotation*)m_pAnnotation));
		GC.KeepAlive(this);
	}

	public unsafe void SetBackgroundColor(Rgb rgb)
	{
		Error.ThrowIfError(Module1.iws((CPdfWidgetAnnotation*)m_pAnnotation, rgb));
		GC.KeepAlive(this);
	}

	public unsafe void ClearBackgroundColor()
	{
		Error.ThrowIfError(Module1.iwr((CPdfWidgetAnnotation*)m_pAnnotation));
		GC.KeepAlive(this);
	}
}
public class PopupAnnotation : Annotation
{
	public unsafe PopupAnnotation(Document document, CPdfAnnotation* annotation)
		: base(document, annotation)
	{
	}
}
public partial class MarkupAnnotation : Annotation
{
	public unsafe MarkupAnnotation(Document document, CPdfAnnotation* annotation)
		: base(document, annotation)
	{
	}
}
public class LinkAnnotation : Annotation
{
	/// <summary>
	/// Members cast m_pAnnotation to CPdfLinkAnnotation*, so the pointer passed here must be a link
	/// annotation.
	/// </summary>
	public unsafe LinkAnnotation(Document document, CPdfAnnotation* annotation)
		: base(document, annotation)
	{
	}

	public unsafe Action Action
	{
		get
		{
			CPdfAction* action = Module1.LinkAnnotationGetAction((CPdfLinkAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return Action.FromNative(action);
		}
		set
		{
			if (value == null)
			{
				Error.ThrowIfError(Module1.itj((CPdfLinkAnnotation*)m_pAnnotation, null));
			}
			else
			{
				Error.ThrowIfError(Module1.itj((CPdfLinkAnnotation*)m_pAnnotation, value.PdfAction));
			}
			GC.KeepAlive(this);
		}
	}

	public unsafe AnnotationHighlightMode HighlightMode
	{
		get
		{
			// The native mode is cast to AnnotationHighlightMode without validation, the same
			// mapping that WidgetAnnotation uses.
			CPdfAnnotationAppearanceBase.THighlightMode result = Module1.iwq((CPdfLinkAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return (AnnotationHighlightMode)result;
		}
		set
		{
			Module1.iwp((CPdfLinkAnnotation*)m_pAnnotation, (CPdfAnnotationAppearanceBase.THighlightMode)value);
			GC.KeepAlive(this);
		}
	}

	public unsafe void Click()
	{
		Error.ThrowIfError(Module1.iwo((CPdfLinkAnnotation*)m_pAnnotation));
		GC.KeepAlive(this);
	}
}
public partial class FreeTextAnnotation : MarkupAnnotation
{
	/// <summary>
	/// Members cast m_pAnnotation to CPdfFreeTextAnnotation*, so the pointer passed here must be a
	/// free-text annotation.
	/// </summary>
	public unsafe FreeTextAnnotation(Document document, CPdfAnnotation* annotation)
		: base(document, annotation)
	{
	}

	public unsafe int ContentLength
	{
		get
		{
			int result = (int)Module1.isy((CPdfFreeTextAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe RichTextStyle GetDefaultStyle()
	{
		CPdfAnnotation* pAnnotation = m_pAnnotation;
		RichTextStyle richTextStyle = new RichTextStyle();
		Error.ThrowIfError(Module1.ism((CPdfFreeTextAnnotation*)pAnnotation, richTextStyle.PdfStyle()));
		GC.KeepAlive(this);
		return richTextStyle;
	}

	public unsafe void SetDefaultStyle(RichTextStyle style)
	{
		Error.ThrowIfError(Module1.isl((CPdfFreeTextAnnotation*)m_pAnnotation, style.PdfStyle()));
		GC.KeepAlive(this);
	}

	public unsafe void UpdateDefaultStuyle(RichTextStyle style, [MarshalAs(UnmanagedType.U1)] bool overrideOnctent)
	{
		Error.ThrowIfError(Module1.isk((CPdfFreeTextAnnotation*)m_pAnnotation, style.PdfStyle(), overrideOnctent));
		GC.KeepAlive(this);
	}

	public unsafe void SetStyle(int offset, int lenght, RichTextStyle style)
	{
		// Offset and length are both converted from int to ulong, so negative values wrap to very
		// large numbers instead of failing here.
		Error.ThrowIfError(Module1.isi((CPdfFreeTextAnnotation*)m_pAnnotation, (ulong)offset, (ulong)lenght, style.PdfStyle()));
		GC.KeepAlive(this);
	}

	public unsafe Rgb BorderColor
	{
		get
		{
			CPdfFreeTextAnnotation* pAnnotation = (CPdfFreeTextAnnotation*)m_pAnnotation;
			// Wraps the native color value in a new Rgb on every read.
			Rgb val = new Rgb(Module1.isg(pAnnotation));
			Rgb result = val;
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			// Packs the channels with R in the high byte, G in the middle and B in the low byte:
			// R=1, G=2, B=3 gives ((1 << 8 | 2) << 8) | 3 = 66051, or 0x010203.
			Error.ThrowIfError(Module1.ish((CPdfFreeTextAnnotation*)m_pAnnotation, ((uint)value.R << 8 | value.G) << 8 | value.B));
			GC.KeepAlive(this);
		}
	}

	public unsafe bool SupportsUndo
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.isf((CPdfFreeTextAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			Error.ThrowIfError(Module1.ise((CPdfFreeTextAnnotation*)m_pAnnotation, value));
			GC.KeepAlive(this);
		}
	}
}
public class InkAnnotation : MarkupAnnotation
{
	public unsafe InkAnnotation(Document document, CPdfAnnotation* annotation)
		: base(document, annotation)
	{
	}

	public unsafe bool IsEmpty
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.iwn((CPdfInkAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe void EndPath()
	{
		Error.ThrowIfError(Module1.iwk((CPdfInkAnnotation*)m_pAnnotation));
		GC.KeepAlive(this);
	}

	/// <summary>Starts a new path of the ink at point (page user space).</summary>
	public unsafe void MoveTo(Point point)
	{
		// The coordinates are passed as separate X and Y values, with no transformation in this
		// layer.
		Error.ThrowIfError(Module1.InkAnnotationMoveTo((CPdfInkAnnotation*)m_pAnnotation, point.X, point.Y));
		GC.KeepAlive(this);
	}

	/// <summary>Draws the current path on to point (page user space).</summary>
	public unsafe void AddPoint(Point point)
	{
		Error.ThrowIfError(Module1.InkAnnotationAddPoint((CPdfInkAnnotation*)m_pAnnotation, point.X, point.Y));
		GC.KeepAlive(this);
	}
}
public partial class ShapeAnnotation : MarkupAnnotation
{
	public unsafe ShapeAnnotation(Document document, CPdfAnnotation* annotation)
		: base(document, annotation)
	{
	}

	/// <summary>
	/// The interior color is given as three 0–255 channels; unlike Annotation.SetColor, this call's
	/// result goes through Error.ThrowIfError.
	/// </summary>
	public unsafe void SetInteriorColor(byte r, byte g, byte b)
	{
		Error.ThrowIfError(Module1.iwi((CPdfShapeAnnotation*)m_pAnnotation, r, g, b));
		GC.KeepAlive(this);
	}

	public unsafe void ClearInteriorColor()
	{
		Error.ThrowIfError(Module1.iwh((CPdfShapeAnnotation*)m_pAnnotation));
		GC.KeepAlive(this);
	}
}
public partial class NumberFormat : IDisposable
{
	/// <summary>
	/// Native number format that Dispose frees. PdfNumberFormat exposes it without GC.KeepAlive, so
	/// callers must keep the wrapper alive while using it.
	/// </summary>
	private unsafe CPdfNumberFormat* m_pNumberFormat;

	private void InvokeFreeNumberFormat()
	{
		FreeNumberFormat();
	}

	public unsafe CPdfNumberFormat* PdfNumberFormat => m_pNumberFormat;

	public unsafe DisplayFraction DisplayFractionType
	{
		get
		{
			// Enum values are cast in both directions without validation, so unnamed native values
			// pass through unchanged.
			CPdfNumberFormat.DisplayFraction result = Module1.ipq(m_pNumberFormat);
			GC.KeepAlive(this);
			return (DisplayFraction)result;
		}
		set
		{
			Module1.ipp(m_pNumberFormat, (CPdfNumberFormat.DisplayFraction)value);
			GC.KeepAlive(this);
		}
	}

	public unsafe UnitLabelPosition LabelPosition
	{
		get
		{
			CPdfNumberFormat.UnitLabelPosition result = Module1.ips(m_pNumberFormat);
			GC.KeepAlive(this);
			return (UnitLabelPosition)result;
		}
		set
		{
			Module1.ipr(m_pNumberFormat, (CPdfNumberFormat.UnitLabelPosition)value);
			GC.KeepAlive(this);
		}
	}

	public unsafe double ConversionFactor
	{
		get
		{
			double result = Module1.iwg(m_pNumberFormat);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe int Precision
	{
		get
		{
			int result = Module1.iwf(m_pNumberFormat);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.iwe(m_pNumberFormat, value);
			GC.KeepAlive(this);
		}
	}

	public unsafe bool FixedDenominator
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.iwd(m_pNumberFormat);
			GC.KeepAlive(this);
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			Module1.iwc(m_pNumberFormat, value);
			GC.KeepAlive(this);
		}
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// FreeNumberFormat runs whether disposing is true or false.
		if (disposing)
		{
			FreeNumberFormat();
			return;
		}
		FreeNumberFormat();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}
public partial class Measure : IDisposable
{
	/// <summary>
	/// Native measure that FreeMeasure releases on dispose; subclasses reach it through
	/// PdfMeasure().
	/// </summary>
	private unsafe CPdfMeasure* m_pMeasure;

	private void InvokeFreeMeasure()
	{
		FreeMeasure();
	}

	public unsafe CPdfMeasure* PdfMeasure()
	{
		return m_pMeasure;
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			FreeMeasure();
			return;
		}
		FreeMeasure();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}
public class RectilinearMeasure : Measure
{
	private unsafe CPdfRectilinearMeasure* PdfRectlinearMeasure()
	{
		// Reinterprets the base pointer. This is valid only because the constructor stores a
		// CPdfRectilinearMeasure* in it.
		return (CPdfRectilinearMeasure*)PdfMeasure();
	}

	/// <summary>
	/// The constructor is private, so only code inside RectilinearMeasure can create one; the
	/// pointer is upcast to CPdfMeasure* for the base class.
	/// </summary>
	private unsafe RectilinearMeasure(CPdfRectilinearMeasure* measure)
		: base((CPdfMeasure*)measure)
	{
	}
}
public partial class DimensionAnnotation : ShapeAnnotation
{
	/// <summary>
	/// Members cast m_pAnnotation to CPdfDimensionAnnotation*, so the pointer passed here must be a
	/// dimension annotation.
	/// </summary>
	public unsafe DimensionAnnotation(Document document, CPdfAnnotation* annotation)
		: base(document, annotation)
	{
	}

	protected unsafe CPdfDimensionAnnotation* PdfDimensionAnnotation()
	{
		return (CPdfDimensionAnnotation*)m_pAnnotation;
	}

	public unsafe Measure Measure
	{
		set
		{
			// The property is write-only, and a null value is passed on as a null measure pointer.
			CPdfMeasure* measure = null;
			if (value != null)
			{
				measure = value.PdfMeasure();
			}
			Error.ThrowIfError(Module1.ipu((CPdfDimensionAnnotation*)m_pAnnotation, measure));
			GC.KeepAlive(this);
		}
	}

	public unsafe bool IsDimension
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.fvq((CPdfDimensionAnnotation*)m_pAnnotation);
			GC.KeepAlive(this);
			return result;
		}
	}
}
