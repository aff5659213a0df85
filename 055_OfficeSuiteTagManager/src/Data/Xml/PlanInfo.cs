/*
 * Mutable record of one plan: level, type, yearly and monthly in-app identifiers, and best-value
 * flag.
 */
namespace OfficeSuite.TagManager.Data.Xml;

public class PlanInfo
{
    public const string Personal = "Personal";

    public int Level { get; set; }

    public string Type { get; set; }

    public string YearlyInApp { get; set; }

    public string MonthlyInApp { get; set; }

    public bool IsBestValue { get; set; }
}
