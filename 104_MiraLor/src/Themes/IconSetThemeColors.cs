/*
 * Holds two color tables for icon resources, one for the light theme and one for the dark theme,
 * and picks one by ApplicationTheme. Both tables list the same 23 keys in the same order, each
 * paired with a uint color value. They are handed to CommonThemeResources alongside the common and
 * module colors.
 */
using System;
using System.Collections.Generic;
using QuareFen.Wpf.Themes;

namespace MiraLor.Themes;

public class IconSetThemeColors
{
    /// <summary>
    /// Lazy builds the array on first use and then caches it. Its default mode also ensures only
    /// one thread runs the initializer.
    /// </summary>
    private static readonly Lazy<KeyValuePair<string, uint>[]> lightThemeColors = new Lazy<KeyValuePair<string, uint>[]>(
        () => new[]
        {
            new KeyValuePair<string, uint>("Icons-White-", 0xffffffff),
            new KeyValuePair<string, uint>("Icons-Red-Primary-", 0xffe31d43),
            new KeyValuePair<string, uint>("Icons-Red-Stroke-", 0xffe31d43),
            new KeyValuePair<string, uint>("Icons-Red-Secondary-", 0xfffdb5c2),
            new KeyValuePair<string, uint>("Icons-Orange-Paste-", 0xfff9cc93),
            new KeyValuePair<string, uint>("Icons-Stroke-Paste-", 0xff3d484f),
            new KeyValuePair<string, uint>("Icons-Orange-Primary-CommentFolder-", 0xffffe3c3),
            new KeyValuePair<string, uint>("Icons-Orange-Secondary-CommentsFolder-", 0xffff8916),
            new KeyValuePair<string, uint>("Icons-Green-Primary-", 0xff19a97b),
            new KeyValuePair<string, uint>("Icons-Green-Secondary-", 0xffd8f1e5),
            new KeyValuePair<string, uint>("Icons-Green-Turk-", 0xff47ddce),
            new KeyValuePair<string, uint>("Icons-Stroke-Light-", 0xfff4f4f4),
            new KeyValuePair<string, uint>("Icons-Stroke-Content-", 0xffcecece),
            new KeyValuePair<string, uint>("Icons-Stroke-Middle-", 0xff999c9d),
            new KeyValuePair<string, uint>("Icons-Blue-Stroke-", 0xff226ecf),
            new KeyValuePair<string, uint>("Icons-Gray-Dark-", 0xff525e69),
            new KeyValuePair<string, uint>("Icons-Blue-Item-", 0xff006db5),
            new KeyValuePair<string, uint>("Icons-Background-Item-Light-", 0xfffffffa),
            new KeyValuePair<string, uint>("Icons-Background-Item-Dark-", 0xfffffffb),
            new KeyValuePair<string, uint>("Icons-Black-Item-", 0xff000000),
            new KeyValuePair<string, uint>("Icons-item-Primary-Gray-", 0xff3d484f),
            new KeyValuePair<string, uint>("Icons-Ribbon-background-", 0xfff5f5f5),
            new KeyValuePair<string, uint>("Icons-Logo-BlackToWhite-", 0xff000000)
        });


    /// <summary>
    /// Any key added here must also be added to the light table, or that resource exists only in
    /// one theme.
    /// </summary>
    private static readonly Lazy<KeyValuePair<string, uint>[]> darkThemeColors = new Lazy<KeyValuePair<string, uint>[]>(
        () => new[]
        {
            new KeyValuePair<string, uint>("Icons-White-", 0xfff4f4f4),
            new KeyValuePair<string, uint>("Icons-Red-Primary-", 0xffe31d43),
            new KeyValuePair<string, uint>("Icons-Red-Stroke-", 0xfff94266),
            new KeyValuePair<string, uint>("Icons-Red-Secondary-", 0xfffdb5c2),
            new KeyValuePair<string, uint>("Icons-Orange-Paste-", 0xfff9cc93),
            new KeyValuePair<string, uint>("Icons-Stroke-Paste-", 0xfff9cc93),
            new KeyValuePair<string, uint>("Icons-Orange-Primary-CommentFolder-", 0xffffe3c3),
            new KeyValuePair<string, uint>("Icons-Orange-Secondary-CommentsFolder-", 0xffff8916),
            new KeyValuePair<string, uint>("Icons-Green-Primary-", 0xff43c778),
            new KeyValuePair<string, uint>("Icons-Green-Secondary-", 0xffacffd7),
            new KeyValuePair<string, uint>("Icons-Green-Turk-", 0xff47ddce),
            new KeyValuePair<string, uint>("Icons-Stroke-Light-", 0xff202020),
            new KeyValuePair<string, uint>("Icons-Stroke-Content-", 0xff999c9d),
            new KeyValuePair<string, uint>("Icons-Stroke-Middle-", 0xffcecece),
            new KeyValuePair<string, uint>("Icons-Blue-Stroke-", 0xff21a3ff),
            new KeyValuePair<string, uint>("Icons-Gray-Dark-", 0xff999c9d),
            new KeyValuePair<string, uint>("Icons-Blue-Item-", 0xff21a3ff),
            new KeyValuePair<string, uint>("Icons-Background-Item-Light-", 0xff363636),
            new KeyValuePair<string, uint>("Icons-Background-Item-Dark-", 0xff1e1e1e),
            new KeyValuePair<string, uint>("Icons-Black-Item-", 0xff202020),
            new KeyValuePair<string, uint>("Icons-item-Primary-Gray-", 0xfff4f4f4),
            new KeyValuePair<string, uint>("Icons-Ribbon-background-", 0xff1e1e1e),
            new KeyValuePair<string, uint>("Icons-Logo-BlackToWhite-", 0xfff4f4f4)
        });


    public static KeyValuePair<string, uint>[] GetThemeColors(ApplicationTheme theme)
    {
        // ApplicationTheme.Default returns the light table; any other value returns the dark
        // table. The same cached array is returned on every call, so changes made to it by a
        // caller would be seen by later callers.
        return theme == ApplicationTheme.Default ? lightThemeColors.Value : darkThemeColors.Value;
    }
}
