/*
 * Holds one mutable Text string inside a reference type.
 */
namespace OfficeSuite.Framework.Wpf.Models;

public class TextContainer
{
    public string Text { get; set; }
}
