// Stand-in for the PDF engine's functions that the form fields' names, default values and button
// states call through the wrapper (083's ButtonFieldCalls.cs): the engine is not rebuilt; a
// checked call answers -989 (unsupported), a query its empty value.
namespace PDFEngine {
public unsafe partial class Module1 {
    public static char* FormFieldGetPartialName(CPdfFormField* a0) { return null; }
    public static char* FormFieldGetDefaultValue(CPdfFormField* a0) { return null; }
    public static int FormFieldSetDefaultValue(CPdfFormField* a0, char* a1) { return -989; }
    public static char* ButtonFieldGetWidgetAppearanceStateOn(CPdfButtonField* a0, uint a1) { return null; }
}
}
