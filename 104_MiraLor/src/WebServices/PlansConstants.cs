namespace MiraLor.WebServices
{
    /// <summary>
    /// Contains constants coming from the server.
    /// This is information that is the same for WD and SE.
    /// </summary>
    public static class PlansConstants
    {
        // plan groups as they are on the server
        public const string Personal = "personal";

        /// <summary>
        /// Plan group names must match the server strings exactly.
        /// </summary>
        public const string Family = "family";

        public const string Home = "home";

        // billing periods as they are on the server
        public const string Yearly = "yearly";

        public const string Monthly = "monthly";

        public const string MonthlyTeam = "monthlyTeam";

        public const string TeamYearly = "teamYearly";

        /// <summary>
        /// Billing period strings must match the server exactly, including their case.
        /// </summary>
        public const string OneOff = "oneoff";

        // inapp specific constants

        // UMW (Ultimate Sheets)
        public const string Fallback = "fallback";

        /// <summary>
        /// In-app specific plan keys, compared against server values.
        /// </summary>
        public const string UltimatePersonal = "ultimatePersonal";

        public const string UltimateTeam = "ultimateTeam";

        public const string PremiumTwoYears = "premiumTwoYears";

        public const string PremiumThreeYears = "premiumThreeYears";

        public const string UltimatePersonalAlternative = "ultimatePersonalAlternative";
    }
}
