using System;

namespace MiraLor.TagManager.Providers;

/// <summary>
/// Raised when a provider's remote configuration changes, so listeners re-read it.
/// </summary>
public interface IChangeable
{
    /// <summary>
    ///     Occurs when configuration is changed
    /// </summary>
    public event EventHandler Changed;
}
