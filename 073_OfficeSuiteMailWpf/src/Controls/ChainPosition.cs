/*
 * Where an item sits within a chain: first, middle or last.
 */
namespace OfficeSuite.Mail.Wpf.Controls;

public enum ChainPosition
{
    First = 0,
    Middle = 1,
    Last = 2
}
