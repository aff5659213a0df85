/*
 * Describes one activity entry: the activity, its type, details, optional parameters and an
 * optional message id, stamped with a UTC creation time. Every constructor leads to the primary
 * one, which turns null details into an empty string and null parameters into an empty list.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Core.Messages;

public class ActivityInfo(
    Activity activity,
    ActivityType type,
    string[]? parameters,
    string details,
    ulong? messageId = null)
{
    public ActivityInfo(Activity activity, ActivityType type, string[] parameters) :
        this(activity, type, parameters, string.Empty)
    {
    }

    public ActivityInfo(
        Activity activity,
        ActivityType type,
        string details = "",
        ulong? messageId = null)
        : this(activity, type, null, details, messageId)
    {
    }

    public Activity Activity { get; private set; } = activity;

    public ActivityType Type { get; private set; } = type;

    public string Details { get; private set; } = details ?? string.Empty;

    public string MailAddress { get; set; }

    public DateTime UtcDateCreated { get; private set; } = DateTime.UtcNow;

    /// <summary>
    /// Returns the list field, not the raw constructor array.
    /// </summary>
    public IEnumerable<string> Parameters => parameters;

    public Account Account { get; set; } = null!;

    public ulong? MessageId { get; } = messageId;

    /// <summary>
    /// Copies the array, so later changes to the caller's array don't show through Parameters.
    /// </summary>
    private List<string> parameters = parameters?.ToList() ?? [];
}
