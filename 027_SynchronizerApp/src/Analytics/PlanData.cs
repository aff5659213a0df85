/*
 * Holds a plan's name, price and in-app string, all set once in the constructor and read-only
 * afterwards.
 */
namespace SynchronizerApp.Analytics;

public class PlanData
{
    public PlanData(string name, string price, string inApp)
    {
        Name = name;
        Price = price;
        InApp = inApp;
    }

    public string Name { get; }

    public string Price { get; }

    public string InApp { get; }
}
