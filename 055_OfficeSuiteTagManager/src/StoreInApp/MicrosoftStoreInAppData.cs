/*
 * Mutable entry for one store in-app: its id, a type string such as the OfficeSuiteInAppType
 * constants, and highlighted and selected flags. The constructor takes the id before the type.
 */
namespace OfficeSuite.TagManager.StoreInApp;

public class MicrosoftStoreInAppData
{
    public MicrosoftStoreInAppData(string inApp, string type, bool isHighlighted, bool isSelected)
    {
        this.InApp = inApp;
        this.Type = type;
        this.IsHighlighted = isHighlighted;
        this.IsSelected = isSelected;
    }

    public string Type { get; set; }

    public string InApp { get; set; }

    public bool IsHighlighted { get; set; }

    public bool IsSelected { get; set; }
}
