using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Contacts.VCardParser.Processors;

/// <summary>Reads the TYPE and PREF parameters of a property, in the vCard 2.1 ("WORK"), 3.0 and 4.0 forms.</summary>
internal static class PropertyParameters
{
    public static string GetType(IEnumerable<string> parameters, params string[] ignoredTypes)
    {
        var types = GetTypes(parameters)
            .Where(t => !t.Equals("PREF", StringComparison.OrdinalIgnoreCase)
                        && !ignoredTypes.Contains(t, StringComparer.OrdinalIgnoreCase))
            .ToList();
        return types.Count == 0 ? null : string.Join(",", types);
    }

    /// <summary>PREF=n gives n; a "pref" type gives 1; none gives 0.</summary>
    public static int GetPreference(IEnumerable<string> parameters)
    {
        foreach (var parameter in parameters ?? Enumerable.Empty<string>())
        {
            if (parameter.StartsWith("PREF=", StringComparison.OrdinalIgnoreCase)
                && int.TryParse(parameter.Substring(5), out var preference))
            {
                return preference;
            }
        }
        return GetTypes(parameters).Any(t => t.Equals("PREF", StringComparison.OrdinalIgnoreCase)) ? 1 : 0;
    }

    public static string GetValue(IEnumerable<string> parameters, string name)
    {
        var prefix = name + "=";
        return (parameters ?? Enumerable.Empty<string>())
            .Where(p => p.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            .Select(p => p.Substring(prefix.Length).Trim('"'))
            .FirstOrDefault();
    }

    private static IEnumerable<string> GetTypes(IEnumerable<string> parameters)
    {
        foreach (var parameter in parameters ?? Enumerable.Empty<string>())
        {
            var separator = parameter.IndexOf('=');
            if (separator < 0)
            {
                yield return parameter;
            }
            else if (parameter.Substring(0, separator).Equals("TYPE", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var type in parameter.Substring(separator + 1).Trim('"').Split(','))
                {
                    yield return type;
                }
            }
        }
    }

    public static string At(string[] values, int index)
    {
        return values != null && index < values.Length && values[index].Length > 0 ? values[index] : null;
    }
}
