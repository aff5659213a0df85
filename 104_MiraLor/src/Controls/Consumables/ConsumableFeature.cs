namespace MiraLor.Controls.Consumables;

/// <summary>
/// One thing a consumable pack pays for, as the purchase's success step lists it: the name of
/// its icon, a title and a line that describes it.
/// </summary>
public class ConsumableFeature
{
    public ConsumableFeature(string iconName, string title, string description)
    {
        IconName = iconName;
        Title = title;
        Description = description;
    }

    public string IconName { get; }

    public string Title { get; }

    public string Description { get; }
}
