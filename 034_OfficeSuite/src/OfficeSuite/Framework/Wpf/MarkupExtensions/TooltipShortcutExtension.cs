/*
 * Builds tooltip text by appending one or two keyboard shortcuts in parentheses after Text,
 * separated either by a space or by a line break.
 */
using System;
using System.Windows.Markup;
using QuareFen.Framework.Wpf;

namespace OfficeSuite.Framework.Wpf.MarkupExtensions;

[MarkupExtensionReturnType(typeof(string))]
public class TooltipShortcutExtension : MarkupExtension
{
    public string Text { get; set; }

    public Shortcut Shortcut { get; set; }

    public Shortcut AdditionalShortcut { get; set; }

    public bool NewLine { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var text = Text;

        // Without Shortcut, Text is returned unchanged and AdditionalShortcut is ignored. With
        // both shortcuts and NewLine false, the result is Text, a space, then "(first/second)".
        if (Shortcut != null)
        {
            text += NewLine ? Environment.NewLine : " ";

            if (AdditionalShortcut != null)
            {
                text += string.Format("({0}/{1})", Shortcut, AdditionalShortcut);
            }
            else
            {
                text += string.Format("({0})", Shortcut);
            }
        }

        return text;
    }
}
