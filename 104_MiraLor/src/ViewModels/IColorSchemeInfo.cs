/*
 * A named color scheme whose colors are kept as a list of uint values.
 */
using System.Collections.Generic;

namespace MiraLor.ViewModels;

public interface IColorSchemeInfo
{
    string Name { get; }
    IList<uint> Colors { get; }
}
