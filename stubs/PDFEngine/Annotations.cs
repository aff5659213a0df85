// Stand-in for the PDF engine's annotations and text styles (083's annotation, page and RichTextStyle
// calls): the engine is a renderer and is not rebuilt. An annotation that the wrapper adds to a page
// stays on it with its type, id and rectangle; the page's id is its number. Each value that the
// wrapper sets on an annotation or a text style is kept, by the name of the wrapper's property, for
// its getter to read back (a free text's default style as a copy of the style's values); drawing,
// saving and an annotation's text answer as the other files say.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PDFEngine {
public unsafe partial class Module1 {
    // The annotations of each page (by its address), in their order.
    private static readonly Dictionary<IntPtr, List<IntPtr>> pageAnnotations = new Dictionary<IntPtr, List<IntPtr>>();
    // The values set on an annotation or a text style (by its address), by the name of the property.
    private static readonly Dictionary<IntPtr, Dictionary<string, object>> keptValues = new Dictionary<IntPtr, Dictionary<string, object>>();
    // The last id given to an annotation or a new object (a page's is its number).
    private static uint lastObjectId = 0x10000;

    private static Dictionary<string, object> ValuesOf(void* owner) {
        lock (keptValues) {
            if (!keptValues.TryGetValue((IntPtr)owner, out var values)) keptValues[(IntPtr)owner] = values = new Dictionary<string, object>();
            return values;
        }
    }
    private static int Keep(void* owner, string name, object value) { lock (keptValues) ValuesOf(owner)[name] = value; return Changed(owner, name); }
    private static T Kept<T>(void* owner, string name, T otherwise) { lock (keptValues) return ValuesOf(owner).TryGetValue(name, out object value) ? (T)value : otherwise; }
    private static int Forget(void* owner, string name) { lock (keptValues) ValuesOf(owner).Remove(name); return Changed(owner, name); }
    // A value kept on an annotation of a page modifies the page's document; a text style's values are no
    // change until they are copied into an annotation, nor is the text extracted for reading.
    private static int Changed(void* owner, string name) {
        if (name == "Extracted") return 0;
        lock (pageAnnotations)
            foreach (var page in pageAnnotations)
                if (page.Value.Contains((IntPtr)owner)) ((CPdfPage*)page.Key)->Document->Modified = true;
        return 0;
    }
    // A text is kept in native memory, which the getter hands out as the engine does (the wrapper copies it).
    private static int KeepText(void* owner, string name, char* text) {
        lock (keptValues) {
            Marshal.FreeHGlobal(Kept(owner, name, IntPtr.Zero));
            return Keep(owner, name, text == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(new string(text)));
        }
    }
    private static char* KeptText(void* owner, string name) { return (char*)Kept(owner, name, IntPtr.Zero); }
    private static bool KeptRgb(void* owner, string name, byte* r, byte* g, byte* b) {
        var rgb = Kept<byte[]>(owner, name, null);
        if (rgb != null) { *r = rgb[0]; *g = rgb[1]; *b = rgb[2]; }
        return rgb != null;
    }
    private static double[] Xy(CPdfPoint* point) { return new[] { ((double*)point)[0], ((double*)point)[1] }; }
    private static void SetXy(CPdfPoint* point, double[] xy) { ((double*)point)[0] = xy[0]; ((double*)point)[1] = xy[1]; }
    // A style's values copied to another owner, as a whole (the free text's default style) or into it.
    private static int CopyValues(void* from, void* to) { lock (keptValues) { foreach (var value in ValuesOf(from)) ValuesOf(to)[value.Key] = value.Value; } return 0; }
    private static int CopyDefaultStyle(void* annotation, void* style) { lock (keptValues) return CopyValues((void*)Kept(annotation, "DefaultStyle", IntPtr.Zero), style); }
    private static int KeepDefaultStyle(void* annotation, void* style) {
        lock (keptValues) {
            var kept = Kept(annotation, "DefaultStyle", IntPtr.Zero);
            if (kept == IntPtr.Zero) Keep(annotation, "DefaultStyle", kept = Marshal.AllocHGlobal(1));
            CopyValues(style, (void*)kept);
            return Changed(annotation, "DefaultStyle");
        }
    }

    private static List<IntPtr> AnnotationsOf(CPdfPage* page) {
        lock (pageAnnotations) {
            if (!pageAnnotations.TryGetValue((IntPtr)page, out var annotations)) pageAnnotations[(IntPtr)page] = annotations = new List<IntPtr>();
            return annotations;
        }
    }

    public static int PageAddAnnotation(CPdfPage* a0, CPdfAnnotation.TType a1, double a2, double a3, double a4, double a5, CPdfAnnotation** a6) {
        var annotation = (CPdfAnnotation*)Marshal.AllocHGlobal(sizeof(CPdfAnnotation));
        lock (pageAnnotations) {
            *annotation = new CPdfAnnotation { Type = a1, Page = a0, Id = ++lastObjectId };
            AnnotationsOf(a0).Add((IntPtr)annotation);
            a0->Document->Modified = true;
        }
        SetRect(annotation, a2, a3, a4, a5);
        *a6 = annotation;
        return 0;
    }
    public static uint PageGetAnnotationsCount(CPdfPage* a0) { lock (pageAnnotations) return (uint)AnnotationsOf(a0).Count; }
    public static int PageGetAnnotation(CPdfPage* a0, uint a1, CPdfAnnotation** a2) {
        lock (pageAnnotations) {
            var annotations = AnnotationsOf(a0);
            if (a1 >= annotations.Count) return -996;
            *a2 = (CPdfAnnotation*)annotations[(int)a1];
            return 0;
        }
    }
    public static int PageRemoveAnnotation(CPdfPage* a0, CPdfAnnotation* a1, bool a2) { lock (pageAnnotations) AnnotationsOf(a0).Remove((IntPtr)a1); a0->Document->Modified = true; return 0; }
    public static CPdfAnnotation* PageGetAnnotationAtPoint(CPdfPage* a0, double a1, double a2, double a3) {
        lock (pageAnnotations) {
            var annotations = AnnotationsOf(a0);
            for (int i = annotations.Count - 1; i >= 0; i--) {
                var annotation = (CPdfAnnotation*)annotations[i];
                if (a1 >= annotation->Left - a3 && a1 <= annotation->Right + a3 && a2 >= annotation->Bottom - a3 && a2 <= annotation->Top + a3) return annotation;
            }
            return null;
        }
    }
    public static CPdfAnnotation* PageGetAnnotationWithId(CPdfPage* a0, uint a1, uint a2) {
        lock (pageAnnotations) {
            foreach (var annotation in AnnotationsOf(a0))
                if (((CPdfAnnotation*)annotation)->Id == a1 && a2 == 0) return (CPdfAnnotation*)annotation;
            return null;
        }
    }
    public static int PageGetAnnotationRect(CPdfPage* a0, CPdfAnnotation* a1, CPdfRect* a2) {
        var rect = (double*)a2;
        rect[0] = a1->Left; rect[1] = a1->Bottom; rect[2] = a1->Right; rect[3] = a1->Top;
        return 0;
    }
    public static int PageSetAnnotationRect(CPdfPage* a0, CPdfAnnotation* a1, CPdfRect* a2) { var rect = (double*)a2; a0->Document->Modified = true; return SetRect(a1, rect[0], rect[1], rect[2], rect[3]); }
    private static int SetRect(CPdfAnnotation* annotation, double x1, double y1, double x2, double y2) {
        annotation->Left = Math.Min(x1, x2); annotation->Bottom = Math.Min(y1, y2);
        annotation->Right = Math.Max(x1, x2); annotation->Top = Math.Max(y1, y2);
        return 0;
    }
    // The page's changes are written at once; its text starts at its annotation's upper left corner.
    public static int PageSerialize(CPdfPage* a0) { return 0; }
    public static int PageGetTextOrigin(CPdfPage* a0, CPdfAnnotation* a1, double* a2, double* a3) { *a2 = a1->Left; *a3 = a1->Top; return 0; }
    // A page's id is its number (from 1); an annotation's is given as it is added.
    public static int PageGetId(CPdfPage* a0, uint* a1, uint* a2) { *a1 = (uint)(a0 - a0->Document->Pages) + 1; *a2 = 0; return 0; }
    public static int DocumentGetPageId(CPdfDocument* a0, int a1, uint* a2, uint* a3) { return a1 < 0 || a1 >= a0->PageCount ? -996 : PageGetId(a0->Pages + a1, a2, a3); }
    public static int AnnotationGetPageId(CPdfAnnotation* a0, uint* a1, uint* a2) { return PageGetId(a0->Page, a1, a2); }
    public static bool iyd(CPdfAnnotation* a0) { return a0 != null; }

    // Each annotation's values, by the wrapper's property.
    public static char* AnnotationGetContents(CPdfAnnotation* a0) { return KeptText(a0, "Contents"); }
    public static int AnnotationSetContents(CPdfAnnotation* a0, char* a1) { return KeepText(a0, "Contents", a1); }
    public static char* MarkupAnnotationGetTitle(CPdfAnnotation* a0) { return KeptText(a0, "Title"); }
    public static int MarkupAnnotationSetTitle(CPdfAnnotation* a0, char* a1) { return KeepText(a0, "Title", a1); }
    public static char* MarkupAnnotationGetSubject(CPdfAnnotation* a0) { return KeptText(a0, "Subject"); }
    public static int MarkupAnnotationSetSubject(CPdfAnnotation* a0, char* a1) { return KeepText(a0, "Subject", a1); }
    public static char* AnnotationGetIconName(CPdfAnnotation* a0) { return KeptText(a0, "IconName"); }
    public static int AnnotationSetIconName(CPdfAnnotation* a0, char* a1) { return KeepText(a0, "IconName", a1); }
    public static bool AnnotationGetReadOnly(CPdfAnnotation* a0) { return Kept(a0, "IsReadOnly", false); }
    public static int AnnotationSetReadOnly(CPdfAnnotation* a0, bool a1) { return Keep(a0, "IsReadOnly", a1); }
    public static double AnnotationGetBorderWidth(CPdfAnnotation* a0) { return Kept(a0, "BorderWidth", 0.0); }
    public static int AnnotationSetBorderWidth(CPdfAnnotation* a0, double a1) { return Keep(a0, "BorderWidth", a1); }
    public static CPdfAnnotation.TBorderStyle ixn(CPdfAnnotation* a0) { return Kept(a0, "BorderStyle", default(CPdfAnnotation.TBorderStyle)); }
    public static int ixm(CPdfAnnotation* a0, CPdfAnnotation.TBorderStyle a1) { return Keep(a0, "BorderStyle", a1); }
    public static int AnnotationGetBorderDashCount(CPdfAnnotation* a0) { return Kept(a0, "BorderDashPattern", new double[0]).Length; }
    public static double AnnotationGetBorderDash(CPdfAnnotation* a0, int a1) { return Kept(a0, "BorderDashPattern", new double[0])[a1]; }
    public static int AnnotationSetBorderDashPattern(CPdfAnnotation* a0, double* a1, int a2) {
        var dashes = new double[a2];
        for (int i = 0; i < a2; i++) dashes[i] = a1[i];
        return Keep(a0, "BorderDashPattern", dashes);
    }
    public static bool AnnotationGetColor(CPdfAnnotation* a0, byte* a1, byte* a2, byte* a3) { return KeptRgb(a0, "Color", a1, a2, a3); }
    public static void ixs(CPdfAnnotation* a0, byte a1, byte a2, byte a3) { Keep(a0, "Color", new[] { a1, a2, a3 }); }
    public static void ixr(CPdfAnnotation* a0) { Forget(a0, "Color"); }
    public static byte ixi(CPdfAnnotation* a0) { return Kept(a0, "FillOpacity", (byte)255); }
    public static void ixh(CPdfAnnotation* a0, byte a1) { Keep(a0, "FillOpacity", a1); }
    public static byte ixk(CPdfAnnotation* a0) { return Kept(a0, "StrokeOpacity", (byte)255); }
    public static void ixj(CPdfAnnotation* a0, byte a1) { Keep(a0, "StrokeOpacity", a1); }
    public static int ixq(CPdfAnnotation* a0) { return Kept(a0, "Flags", 0); }
    public static void ixp(CPdfAnnotation* a0, int a1) { Keep(a0, "Flags", a1); }
    public static bool ixx(CPdfAnnotation* a0) { return Kept(a0, "IsLocked", false); }
    public static void ixw(CPdfAnnotation* a0, bool a1) { Keep(a0, "IsLocked", a1); }
    public static bool ShapeAnnotationGetInteriorColor(CPdfShapeAnnotation* a0, byte* a1, byte* a2, byte* a3) { return KeptRgb(a0, "InteriorColor", a1, a2, a3); }
    public static int iwi(CPdfShapeAnnotation* a0, byte a1, byte a2, byte a3) { return Keep(a0, "InteriorColor", new[] { a1, a2, a3 }); }
    public static int iwh(CPdfShapeAnnotation* a0) { return Forget(a0, "InteriorColor"); }
    // A line runs from its rectangle's lower left corner to its upper right one until its points are set.
    public static void LineAnnotationGetPoint(CPdfAnnotation* a0, int a1, CPdfPoint* a2) { SetXy(a2, Kept(a0, "Point" + a1, a1 == 0 ? new[] { a0->Left, a0->Bottom } : new[] { a0->Right, a0->Top })); }
    public static int LineAnnotationSetPoint(CPdfAnnotation* a0, int a1, CPdfPoint* a2) { return Keep(a0, "Point" + a1, Xy(a2)); }
    public static int ivv(CPdfLineAnnotation* a0) { return Kept(a0, "LineEnding1", 0); }
    public static int ivu(CPdfLineAnnotation* a0, CPdfAnnotation.TLineEnding a1) { return Keep(a0, "LineEnding1", (int)a1); }
    public static int ivt(CPdfLineAnnotation* a0) { return Kept(a0, "LineEnding2", 0); }
    public static int ivs(CPdfLineAnnotation* a0, CPdfAnnotation.TLineEnding a1) { return Keep(a0, "LineEnding2", (int)a1); }
    public static int PolylineAnnotationGetLineEnding1(CPdfPolyLineAnnotation* a0) { return Kept(a0, "LineEnding1", 0); }
    public static int iup(CPdfPolyLineAnnotation* a0, CPdfAnnotation.TLineEnding a1) { return Keep(a0, "LineEnding1", (int)a1); }
    public static int PolylineAnnotationGetLineEnding2(CPdfPolyLineAnnotation* a0) { return Kept(a0, "LineEnding2", 0); }
    public static int iuo(CPdfPolyLineAnnotation* a0, CPdfAnnotation.TLineEnding a1) { return Keep(a0, "LineEnding2", (int)a1); }
    public static double ivn(CPdfLineAnnotation* a0) { return Kept(a0, "LeaderLinesExtension", 0.0); }
    public static int ivm(CPdfLineAnnotation* a0, double a1) { return Keep(a0, "LeaderLinesExtension", a1); }
    public static double ivp(CPdfLineAnnotation* a0) { return Kept(a0, "LeaderLinesOffset", 0.0); }
    public static int ivo(CPdfLineAnnotation* a0, double a1) { return Keep(a0, "LeaderLinesOffset", a1); }
    public static double ivr(CPdfLineAnnotation* a0) { return Kept(a0, "LeaderLinesLength", 0.0); }
    public static int ivq(CPdfLineAnnotation* a0, double a1) { return Keep(a0, "LeaderLinesLength", a1); }
    public static double ivf(CPdfLineAnnotation* a0) { return Kept(a0, "VerticalCaptionOffset", 0.0); }
    public static int ive(CPdfLineAnnotation* a0, double a1) { return Keep(a0, "VerticalCaptionOffset", a1); }
    public static double ivh(CPdfLineAnnotation* a0) { return Kept(a0, "HorizontalCaptionOffset", 0.0); }
    public static int ivg(CPdfLineAnnotation* a0, double a1) { return Keep(a0, "HorizontalCaptionOffset", a1); }
    public static int ivj(CPdfLineAnnotation* a0) { return Kept(a0, "CaptionPosition", 0); }
    public static int ivi(CPdfLineAnnotation* a0, CPdfLineAnnotation.CaptionPosition a1) { return Keep(a0, "CaptionPosition", (int)a1); }
    public static bool ivl(CPdfLineAnnotation* a0) { return Kept(a0, "ShowCaption", false); }
    public static int ivk(CPdfLineAnnotation* a0, bool a1) { return Keep(a0, "ShowCaption", a1); }
    // A polygon's or polyline's vertices, and the next one, which follows the pointer until it is committed.
    public static int BasePolylineAnnotationGetVertexCount(CPdfBasePolyLineAnnotation* a0) { return Kept(a0, "Vertices", new List<double[]>()).Count; }
    public static void BasePolylineAnnotationGetVertex(CPdfBasePolyLineAnnotation* a0, int a1, CPdfPoint* a2) { SetXy(a2, Kept(a0, "Vertices", new List<double[]>())[a1]); }
    public static int BasePolylineAnnotationSetVertex(CPdfBasePolyLineAnnotation* a0, int a1, CPdfPoint* a2) { return Keep(a0, "Vertices", new List<double[]>(Kept(a0, "Vertices", new List<double[]>())) { [a1] = Xy(a2) }); }
    public static int BasePolylineAnnotationSetNextVertex(CPdfBasePolyLineAnnotation* a0, CPdfPoint* a1) { return Keep(a0, "NextVertex", Xy(a1)); }
    public static int ius(CPdfBasePolyLineAnnotation* a0) { return Keep(a0, "Vertices", new List<double[]>(Kept(a0, "Vertices", new List<double[]>())) { Kept(a0, "NextVertex", new double[2]) }); }
    public static void iur(CPdfBasePolyLineAnnotation* a0) { Forget(a0, "NextVertex"); }
    // A free drawing is not empty once a stroke starts.
    public static int InkAnnotationMoveTo(CPdfInkAnnotation* a0, double a1, double a2) { return Keep(a0, "IsEmpty", false); }
    public static int InkAnnotationAddPoint(CPdfInkAnnotation* a0, double a1, double a2) { return Keep(a0, "IsEmpty", false); }
    public static int iwk(CPdfInkAnnotation* a0) { return 0; }
    public static bool iwn(CPdfInkAnnotation* a0) { return Kept(a0, "IsEmpty", true); }
    public static bool ith(CPdfTextMarkupAnnotation* a0) { return Kept(a0, "ContainsQuadrilaterals", false); }
    public static int TextMarkupAnnotationAddQuadrilateral(CPdfTextMarkupAnnotation* a0, double a1, double a2, double a3, double a4, double a5, double a6, double a7, double a8) { return Keep(a0, "ContainsQuadrilaterals", true); }
    public static void itf(CPdfTextMarkupAnnotation* a0) { Keep(a0, "ContainsQuadrilaterals", false); }
    public static CPdfFileSpecification* FileAttachmentAnnotationGetFileSpecification(CPdfFileAttachmentAnnotation* a0) { return (CPdfFileSpecification*)Kept(a0, "FileSpecification", IntPtr.Zero); }
    public static void iqv(CPdfFileAttachmentAnnotation* a0, CPdfFileSpecification* a1) { Keep(a0, "FileSpecification", (IntPtr)a1); }
    public static int FreeTextGetIntent(CPdfFreeTextAnnotation* a0, char** a1) { *a1 = KeptText(a0, "Intent"); return 0; }
    public static int FreeTextSetIntent(CPdfFreeTextAnnotation* a0, char* a1) { return KeepText(a0, "Intent", a1); }
    public static uint isg(CPdfFreeTextAnnotation* a0) { return Kept(a0, "BorderColor", 0u); }
    public static int ish(CPdfFreeTextAnnotation* a0, uint a1) { return Keep(a0, "BorderColor", a1); }
    public static bool isf(CPdfFreeTextAnnotation* a0) { return Kept(a0, "SupportsUndo", false); }
    public static int ise(CPdfFreeTextAnnotation* a0, bool a1) { return Keep(a0, "SupportsUndo", a1); }
    public static int ism(CPdfFreeTextAnnotation* a0, CPdfRichTextStyle* a1) { return CopyDefaultStyle(a0, a1); }
    public static int isl(CPdfFreeTextAnnotation* a0, CPdfRichTextStyle* a1) { return KeepDefaultStyle(a0, a1); }
    public static int isk(CPdfFreeTextAnnotation* a0, CPdfRichTextStyle* a1, bool a2) { return KeepDefaultStyle(a0, a1); }
    // The text has one style, its default one; it stays where it is on the page.
    public static int FreeTextGetStyle(CPdfFreeTextAnnotation* a0, int a1, int a2, CPdfRichTextStyle* a3) { return CopyDefaultStyle(a0, a3); }
    public static int isi(CPdfFreeTextAnnotation* a0, ulong a1, ulong a2, CPdfRichTextStyle* a3) { return KeepDefaultStyle(a0, a3); }
    public static int FreeTextAlignInPage(CPdfFreeTextAnnotation* a0, CPdfPage* a1, bool a2) { return 0; }
    // An annotation's text, as its editor replaces and reads it, is its contents.
    public static int isy(CPdfFreeTextAnnotation* a0) { return Contents((CPdfAnnotation*)a0).Length; }
    public static bool AnnotationTextCanReplace(CPdfAnnotation* a0, int a1, int a2, char* a3) { return true; }
    public static int AnnotationTextReplace(CPdfAnnotation* a0, int a1, int a2, char* a3, int* a4) {
        string replacement = a3 == null ? string.Empty : new string(a3);
        fixed (char* text = Contents(a0).Remove(a1, a2).Insert(a1, replacement)) KeepText(a0, "Contents", text);
        *a4 = a1 + replacement.Length;
        return 0;
    }
    public static int AnnotationTextExtract(CPdfAnnotation* a0, int a1, int a2, bool a3, char** a4) {
        fixed (char* text = Contents(a0).Substring(a1, a2)) KeepText(a0, "Extracted", text);
        *a4 = KeptText(a0, "Extracted");
        return 0;
    }
    private static string Contents(CPdfAnnotation* annotation) { char* contents = AnnotationGetContents(annotation); return contents == null ? string.Empty : new string(contents); }
    // An annotation's changes are written at once, and its focus and appearance are the page's.
    public static int ixv(CPdfAnnotation* a0) { return 0; }
    public static int ixu(CPdfAnnotation* a0) { return 0; }
    public static int its(CPdfAnnotation* a0, CPdfPage* a1) { return 0; }
    public static int AnnotationSetAppearanceStream(CPdfAnnotation* a0, uint a1, uint a2) { return 0; }

    // A text style is a block of the wrapper's size whose values are kept as an annotation's are.
    public static void* @new(ulong a0) { return (void*)Marshal.AllocHGlobal((IntPtr)(long)a0); }
    public static void delete(void* a0, ulong a1) { lock (keptValues) keptValues.Remove((IntPtr)a0); Marshal.FreeHGlobal((IntPtr)a0); }
    public static CPdfRichTextStyle* RichTextStyleConstruct(CPdfRichTextStyle* a0) { return a0; }
    public static void RichTextStyleDestroy(CPdfRichTextStyle* a0) { lock (keptValues) keptValues.Remove((IntPtr)a0); }
    public static int RichTextStyleCopy(CPdfRichTextStyle* a0, CPdfRichTextStyle* a1, bool a2) { return CopyValues(a1, a0); }
    public static int RichTextStyleMerge(CPdfRichTextStyle* a0, CPdfRichTextStyle* a1) {
        lock (keptValues) { foreach (var value in ValuesOf(a1)) if (!ValuesOf(a0).ContainsKey(value.Key)) ValuesOf(a0)[value.Key] = value.Value; }
        return 0;
    }
    public static double RichTextStyleGetFontSize(CPdfRichTextStyle* a0, CPdfRichTextStyle.Unit a1) { return Kept(a0, "FontSize", 0.0); }
    public static int RichTextStyleSetFontSize(CPdfRichTextStyle* a0, double a1, CPdfRichTextStyle.Unit a2) { return Keep(a0, "FontSize", a1); }
    public static char* RichTextStyleGetFontFamily(CPdfRichTextStyle* a0) { return KeptText(a0, "FontFamily"); }
    public static int RichTextStyleSetFontFamily(CPdfRichTextStyle* a0, char* a1) { return KeepText(a0, "FontFamily", a1); }
    public static bool RichTextStyleGetItalic(CPdfRichTextStyle* a0) { return Kept(a0, "Italic", false); }
    public static void RichTextStyleSetItalic(CPdfRichTextStyle* a0, bool a1) { Keep(a0, "Italic", a1); }
    public static int RichTextStyleGetFontWeight(CPdfRichTextStyle* a0) { return Kept(a0, "FontWeight", 400); }
    public static int RichTextStyleSetFontWeight(CPdfRichTextStyle* a0, int a1) { return Keep(a0, "FontWeight", a1); }
    public static int RichTextStyleGetTextAlign(CPdfRichTextStyle* a0) { return Kept(a0, "TextAlign", 0); }
    public static int RichTextStyleSetTextAlign(CPdfRichTextStyle* a0, CPdfRichTextStyle.TAlign a1) { return Keep(a0, "TextAlign", (int)a1); }
    public static uint RichTextStyleGetColor(CPdfRichTextStyle* a0) { return Kept(a0, "Color", 0u); }
    public static int RichTextStyleSetColor(CPdfRichTextStyle* a0, uint a1) { return Keep(a0, "Color", a1); }
    public static int RichTextStyleSetFontStretch(CPdfRichTextStyle* a0, double a1, CPdfRichTextStyle.Unit a2) { return Keep(a0, "FontStretch", a1); }
    public static int RichTextStyleSetLetterSpacing(CPdfRichTextStyle* a0, double a1, CPdfRichTextStyle.Unit a2) { return Keep(a0, "LetterSpacing", a1); }
    public static int RichTextStyleSetLineHeight(CPdfRichTextStyle* a0, double a1, CPdfRichTextStyle.Unit a2) { return Keep(a0, "LineHeight", a1); }
    public static int RichTextStyleSetMarginBottom(CPdfRichTextStyle* a0, double a1, CPdfRichTextStyle.Unit a2) { return Keep(a0, "MarginBottom", a1); }
    public static int RichTextStyleSetMarginLeft(CPdfRichTextStyle* a0, double a1, CPdfRichTextStyle.Unit a2) { return Keep(a0, "MarginLeft", a1); }
    public static int RichTextStyleSetMarginRight(CPdfRichTextStyle* a0, double a1, CPdfRichTextStyle.Unit a2) { return Keep(a0, "MarginRight", a1); }
    public static int RichTextStyleSetMarginTop(CPdfRichTextStyle* a0, double a1, CPdfRichTextStyle.Unit a2) { return Keep(a0, "MarginTop", a1); }
    public static int RichTextStyleSetVerticalAlign(CPdfRichTextStyle* a0, double a1, CPdfRichTextStyle.Unit a2) { return Keep(a0, "VerticalAlign", a1); }
    public static int RichTextStyleSetXfaHorizontalScale(CPdfRichTextStyle* a0, double a1, CPdfRichTextStyle.Unit a2) { return Keep(a0, "XfaHorizontalScale", a1); }
}
}
