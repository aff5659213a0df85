/*
 * Holds the editable text and address of a hyperlink. Changing the address also updates the text
 * while the text still matches the old address. IsUrlValid is recomputed on every address change
 * and reports whether the address has non-whitespace content.
 */
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels;

public class HyperlinkViewModel : BindableBase
{
    private string displayText;
    private string url;
    private bool textEditEnabled;

    public string DisplayText
    {
        get => displayText;
        set
        {
            displayText = value;
            RaisePropertyChanged(nameof(DisplayText));
        }
    }
    public string Url
    {
        get => url;
        // For example, with text and address both "a.com", setting the address to "b.com" changes
        // the text to "b.com" as well. Text edited to "Home" is left alone. Both start as null and
        // compare equal, so the first address assigned is copied into the text.
        set
        {
            // the text is still the old url
            if (string.Equals(DisplayText, Url, StringComparison.InvariantCulture))
                DisplayText = value;

            url = value;
            RaisePropertyChanged(nameof(Url));
            // A whitespace-only address gives false, and so does null.
            IsUrlValid = ValidateUrlNotEmpty();
        }
    }
    public bool TextEditEnabled
    {
        get => textEditEnabled;
        set
        {
            textEditEnabled = value;
            RaisePropertyChanged(nameof(TextEditEnabled));
        }
    }

    private bool isUrlValid { get; set; }
    public bool IsUrlValid
    {
        get => isUrlValid;
        set
        {
            if (isUrlValid != value)
            {
                isUrlValid = value;
                RaisePropertyChanged(nameof(IsUrlValid));
            }
        }
    }

    private bool ValidateUrlNotEmpty()
    {
        bool result = false;
        if (!string.IsNullOrWhiteSpace(Url))
            result = true;

        return result;
    }
}
