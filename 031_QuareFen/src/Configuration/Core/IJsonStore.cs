using System;
using Newtonsoft.Json.Linq;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Configuration.Core;

/// <summary>
/// The settings store that the interceptors of one settings tree share.
/// </summary>
internal interface IJsonStore : ITypeInfoProvider
{
    ILogger Logger { get; }

    Box.PropertyInfo FindProperty(Type type, string name);

    /// <summary>
    /// Returns the one proxy of the given interface type over the given node, creating it on first use.
    /// </summary>
    object GetProxy(JContainer node, Type type);

    void MarkChanged();
}
