/*
 * Describes one ribbon command by its name and by the resource ids of its tooltip, titles, images
 * and access text. Strings are resolved through the shared resource provider each time a property
 * is read. Title strings may carry underscore access-key markers: button titles have them
 * stripped, menu titles keep them, and GetAccessText extracts the marked letters. Automation ids
 * are built from the name with a prefix, and the input bindings collection is created on first
 * read.
 */
using System.Windows.Input;
using CommonServiceLocator;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.ResourceManagement;

public class RibbonControlDescriptor
{
    /// <summary>
    /// Resolved once from the service locator when the type is first used, so the locator must be
    /// configured before any descriptor is touched.
    /// </summary>
    private static readonly IAppResourcesProvider appResourcesProvider = ServiceLocator.Current.GetInstance<IAppResourcesProvider>();
    private string tooltipTitleId;
    private string tooltipDescriptionID;
    private string buttonTitleId;
    private string menuTitleId;
    private string smallImageId;
    private string largeImageId;
    private string accessTextId;
    private InputBindingCollection inputBindings;

    public RibbonControlDescriptor(string name,
        string tooltipTitleId = null,
        string tooltipDescriptionId = null,
        string buttonTitleId = null,
        string menuTitleId = null,
        string smallImageId = null,
        string largeImageId = null,
        string accessTextId = null,
        bool firesCommand = true)
    {
        Name = name;
        this.tooltipTitleId = tooltipTitleId;
        this.tooltipDescriptionID = tooltipDescriptionId;
        this.buttonTitleId = buttonTitleId;
        this.menuTitleId = menuTitleId;
        this.smallImageId = smallImageId;
        this.largeImageId = largeImageId;
        this.accessTextId = accessTextId;
        this.FiresCommand = firesCommand;
        this.inputBindings = null;
    }

    public string ToolTipTitle
    {
        get
        {
            // Null when no id was given. Otherwise the string is looked up on each read, not
            // cached.
            if (this.tooltipTitleId != null)
            {
                return appResourcesProvider.GetStringSafe(this.tooltipTitleId);
            }

            return null;
        }
    }

    public string ToolTipDescription
    {
        get
        {
            if (this.tooltipDescriptionID != null)
            {
                return appResourcesProvider.GetStringSafe(this.tooltipDescriptionID);
            }

            return null;
        }
    }

    public string ButtonTitle
    {
        get
        {
            // A null or empty id gives an empty string rather than null, unlike the tooltip and
            // menu titles.
            if (string.IsNullOrEmpty(this.buttonTitleId))
            {
                return string.Empty;
            }

            var title = appResourcesProvider.GetStringSafe(this.buttonTitleId);
            // For example, a resource "_Save" yields "Save".
            title = StripUnderscores(title);
            return title;
        }
    }

    public string MenuTitle
    {
        get
        {
            if (this.menuTitleId == null)
            {
                return null;
            }

            // Returned as stored, underscores included.
            return appResourcesProvider.GetStringSafe(this.menuTitleId);
        }
    }

    public string SmallImage
    {
        get
        {
            if (this.smallImageId == null)
            {
                return null;
            }

            // The id itself is returned, not a resolved string, and the enhancers use it as an
            // image moniker.
            return this.smallImageId;
        }
    }

    public string LargeImage
    {
        get
        {
            if (this.largeImageId == null)
            {
                return null;
            }

            return this.largeImageId;
        }
    }

    public InputBindingCollection InputBindings
    {
        get
        {
            // The getter never returns null: after a null set, the next read creates a new empty
            // collection.
            if (this.inputBindings == null)
            {
                this.inputBindings = new InputBindingCollection();
            }
            return this.inputBindings;
        }
        set
        {
            this.inputBindings = value;
        }
    }

    public string Name { get; private set; }

    public bool FiresCommand { get; private set; }

    public string ButtonAutomationId
    {
        get
        {
            if (string.IsNullOrEmpty(this.buttonTitleId))
            {
                return string.Empty;
            }

            // For a name "Save" this gives "buttonSave". The result is empty when there is no
            // button title id.
            return "button" + Name;
        }
    }

    public string MenuAutomationId
    {
        get
        {
            if (string.IsNullOrEmpty(this.menuTitleId))
            {
                return string.Empty;
            }

            return "menu" + Name;
        }
    }

    public string OtherAutomationId
    {
        get
        {
            return "aid" + Name;
        }
    }

    public string GetAccessText(bool isButton)
    {
        string titleId = GetTitleId(isButton);

        // Without an access text id, the marked letters of the button or menu title are used; for
        // example, "_File" gives "F".
        if (string.IsNullOrEmpty(this.accessTextId))
        {
            if (string.IsNullOrEmpty(titleId))
            {
                return null;
            }

            string text = appResourcesProvider.GetStringSafe(titleId);
            if (text == null)
            {
                return null;
            }

            return GetUnderscoredLetters(text);
        }

        string accessText = appResourcesProvider.GetStringSafe(this.accessTextId);
        // An access text resource that resolves empty falls back to the title's marked letters.
        if (string.IsNullOrEmpty(accessText))
        {
            if (string.IsNullOrEmpty(titleId))
            {
                return null;
            }

            string title = appResourcesProvider.GetStringSafe(titleId);
            accessText = GetUnderscoredLetters(title);
        }

        return accessText;
    }

    internal string GetUnderscoredLetters(string input)
    {
        string underscoredWord = null;

        // Null or empty input gives null, and input with no markers gives an empty string.
        if (!string.IsNullOrEmpty(input))
        {
            underscoredWord = string.Empty;
            for (int i = 0; i < input.Length; i++)
            {
                if (input[i] == '_')
                {
                    i++;

                    // A trailing underscore has no letter after it and is ignored.
                    if (i == input.Length)
                    {
                        break;
                    }

                    // A doubled underscore is an escaped literal and adds nothing. For example,
                    // "a__b" yields an empty string and "_F_ile" yields "Fi".
                    if (input[i] == '_')
                    {
                        i++;
                    }
                    else
                    {
                        underscoredWord += input[i];
                    }
                }
            }
        }

        return underscoredWord;
    }

    internal string StripUnderscores(string input)
    {
        string modified = null;

        if (input != null)
        {
            modified = string.Empty;
            for (int i = 0; i < input.Length; i++)
            {
                // Each underscore is dropped and the next character kept, so "a__b" becomes "a_b"
                // and "_Save" becomes "Save". A trailing underscore is dropped.
                if (input[i] == '_')
                {
                    i++;

                    if (i == input.Length)
                    {
                        break;
                    }
                }

                modified += input[i];
            }
        }

        return modified;
    }

    private string GetTitleId(bool isButton)
    {
        string titleId;

        // Button titles are used when isButton is true, and menu titles otherwise.
        if (isButton)
        {
            titleId = this.buttonTitleId;
        }
        else
        {
            titleId = this.menuTitleId;
        }

        return titleId;
    }
}
