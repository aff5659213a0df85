namespace MiraLor.BrivoVia.Upgrade
{
    /// <summary>
    /// What a store or the plans service tells about one consumable pack: its in-app id, its title
    /// and its price, formatted for display.
    /// </summary>
    public class ConsumableData
    {
        public ConsumableData(string inApp, string title, string price)
        {
            InApp = inApp;
            Title = title;
            Price = price;
        }

        public string InApp { get; }

        public string Title { get; }

        public string Price { get; }
    }
}
