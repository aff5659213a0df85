namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// The custom dimensions that MSAnalytics' app events carry; a member's value is the index of the
    /// custom dimension on the analytics property.
    /// </summary>
    public enum Dimension
    {
        CLICKED_BY = 1,
        LOGGED_IN,
        TIME_AFTER_DISPLAY,
        ERROR_CODE,
        NUM_DAYS,
        CURRENT_BUILD,
        TO_VERSION,
        REFERRER,
        MODULE,
        IS_PREMIUM,
        CHANNEL,
        AB_TEST_GROUP,
        NUMBER_OF_PIVOT_TABLES,
        PIVOT_TABLES_WITH_AUTO_STYLE,
        PIVOT_TABLES_WITH_CUSTOM_STYLE,
        PIVOT_TABLES_WITH_CONDITIONAL_FORMAT
    }

    /// <summary>
    /// The custom dimensions of the web events (MSAnalytics.TrackWebEvent), indexed as <see cref="Dimension"/>.
    /// </summary>
    public enum WebDimension
    {
        CLICKED_BY = 1,
        REFERRER,
        AB_TEST_GROUP
    }
}
