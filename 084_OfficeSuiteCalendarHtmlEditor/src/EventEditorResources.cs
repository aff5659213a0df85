/*
 * Exposes the calendar editor application script text from resources.
 */
namespace OfficeSuite.Calendar.HtmlEditor
{
    public static class EventEditorResources
    {
        public static string CalendarEditorApplicationScript => Properties.Resources.calendar_editor_application;
    }
}
