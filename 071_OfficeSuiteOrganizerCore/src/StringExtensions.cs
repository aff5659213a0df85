/*
 * Removes one trailing '/' from a string: "a/b/" becomes "a/b", and "a//" becomes "a/".
 */
using System;

namespace OfficeSuite.Organizer.Core;
public static class StringExtensions
{
    public static string RemoveTrailingSlash(this string s)
    {
        int lastIndex = s.LastIndexOf('/');
        s = lastIndex >= 0 && lastIndex == s.Length - 1 ? s.Substring(0, lastIndex) : s;

        return s;
    }
}
