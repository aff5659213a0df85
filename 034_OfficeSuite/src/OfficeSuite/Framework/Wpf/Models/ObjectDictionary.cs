/*
 * Names a dictionary from object keys to object values, adding no members.
 */
using System.Collections.Generic;

namespace OfficeSuite.Framework.Wpf.Models;

public class ObjectDictionary : Dictionary<object, object>
{
}
