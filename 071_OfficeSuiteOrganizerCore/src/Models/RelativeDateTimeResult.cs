/*
 * Wraps a time and formats it on each read with the prefix's format string.
 */
using System;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Core.Models;
public class RelativeDateTimeResult
{
    private readonly DateTime time;
    public RelativeDateTimeResult(DateTime time) => this.time = time;

    /// <summary>
    /// Prefix must be set before this is read, or the read throws on a null Prefix.
    /// </summary>
    public string FormatedTime => time.ToString(Prefix.Format);

    public RelativeDateTimePrefix Prefix { get; set; }

    public RelativeDateTimeResultType Type { get; set; }
}
