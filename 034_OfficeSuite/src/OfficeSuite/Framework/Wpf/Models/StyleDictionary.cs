/*
 * Names a dictionary from object keys to WPF Style instances, adding no members.
 */
using System.Collections.Generic;
using System.Windows;

namespace OfficeSuite.Framework.Wpf.Models;

public class StyleDictionary : Dictionary<object, Style>
{
}
