// Stand-in for the PDF engine's functions that the form fields' options, lock lists, names and check states call
// through the wrapper (083's FieldOptionsCalls.cs): the engine is not rebuilt; a checked call answers -989
// (unsupported), a query its empty value.
namespace PDFEngine {
public unsafe partial class Module1 {
    public static ulong ChoiceFieldGetOptionsCount(CPdfChoiceField* a0) { return 0; }
    public static char* ChoiceFieldGetOptionName(CPdfChoiceField* a0, ulong a1) { return null; }
    public static char* ChoiceFieldGetOptionExportValue(CPdfChoiceField* a0, ulong a1) { return null; }
    public static int ChoiceFieldSetOption(CPdfChoiceField* a0, ulong a1, char* a2, char* a3) { return -989; }
    public static int SignatureFormFieldClearLockFields(CPdfSignatureFormField* a0) { return -989; }
    public static int SignatureFormFieldAddLockField(CPdfSignatureFormField* a0, char* a1) { return -989; }
    public static ulong FormGetFieldsCount(CPdfForm* a0) { return 0; }
    public static char* FormGetFieldName(CPdfForm* a0, ulong a1) { return null; }
    public static bool WidgetAnnotationGetChecked(CPdfWidgetAnnotation* a0) { return false; }
    public static int WidgetAnnotationSetChecked(CPdfWidgetAnnotation* a0, bool a1) { return -989; }
}
}
