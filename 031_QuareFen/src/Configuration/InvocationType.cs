using System;

namespace QuareFen.Configuration;

/// <summary>
/// Type of method invocation.
/// </summary>
public enum InvocationType
{
    /// <summary>
    /// A method invocation.
    /// </summary>
    Method,

    /// <summary>
    /// A property Get invocation.
    /// </summary>
    PropertyGet,

    /// <summary>
    /// A property Set invocation.
    /// </summary>
    PropertySet,

    /// <summary>
    /// An event subscribe invocation.
    /// </summary>
    EventAdd,

    /// <summary>
    /// An event unsubscribe invocation.
    /// </summary>
    EventRemove,
}
