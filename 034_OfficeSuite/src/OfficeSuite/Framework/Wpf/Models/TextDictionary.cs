/*
 * Names a dictionary from object keys to TextContainer entries, adding no members.
 */
using System.Collections.Generic;

namespace OfficeSuite.Framework.Wpf.Models;

public class TextDictionary : Dictionary<object, TextContainer>
{
}
