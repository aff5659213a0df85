/*
 * Event names for the make-searchable and make-editable OCR launches and for the OCR component.
 */
namespace MiraLor.Utils.Analytics
{
    public static class MakeSearchableEvents
    {
        public const string make_searchable_begin = "make_searchable_begin";
        public const string make_searchable_launch = "make_searchable_launch";
        public const string make_editable_launch = "make_editable_launch";
        public const string make_searchable_ocr_component_launch = "make_searchable_ocr_component_launch";
    }
}
