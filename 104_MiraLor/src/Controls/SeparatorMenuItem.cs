/*
 * Declares a MenuItem subclass that adds no members of its own.
 */
using System.Windows.Controls;

namespace MiraLor.Controls
{
    public class SeparatorMenuItem: MenuItem
    {
    }
}
