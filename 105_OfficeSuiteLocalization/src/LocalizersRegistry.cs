/*
 * Holds one process-wide localizer delegate; while it is null, Localize returns each id unchanged.
 */
namespace OfficeSuite.Localization
{
    public static class LocalizersRegistry
    {
        public static Localizer ActiveLocalizer;

        public static string Localize(this string id)
        {
            if (ActiveLocalizer is not null)
                return ActiveLocalizer(id);
            return id;
        }
    }

    public delegate string Localizer(string id);
}
