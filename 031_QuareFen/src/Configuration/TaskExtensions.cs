using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Threading.Tasks;

/// <summary>
/// Unified extensions for <see cref="Task"/>.
/// </summary>
public static class TaskExtensions
{
    /// <summary>
    /// Observes exceptions in the provided task.
    /// </summary>
    /// <param name="task">The task to observe.</param>
    /// <param name="logger">The logger to log any exceptions to.</param>
    public static async void Forget(this Task task, ILogger logger)
    {
        // The caller cannot await an async void method, so the catch logs any failure instead of
        // letting it escape.
        try
        {
            await task.ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    /// <summary>
    /// The same for the suite's own logger.
    /// </summary>
    public static async void Forget(this Task task, OfficeSuite.Framework.ILogger logger)
    {
        try
        {
            await task.ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            OfficeSuite.Framework.LoggerExtensions.LogError(logger, ex);
        }
    }

    /// <summary>
    /// The same, logging no exception of the types that <paramref name="configure"/> ignores.
    /// </summary>
    public static async void Forget(this Task task, OfficeSuite.Framework.ILogger logger, Action<ForgetOptions> configure)
    {
        var options = new ForgetOptions();
        configure(options);
        try
        {
            await task.ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            if (!options.IsIgnored(ex))
                OfficeSuite.Framework.LoggerExtensions.LogError(logger, ex);
        }
    }
}

/// <summary>
/// The exceptions that a forgotten task may end with and that are not logged.
/// </summary>
public sealed class ForgetOptions
{
    private readonly System.Collections.Generic.List<Type> ignored = new System.Collections.Generic.List<Type>();

    public ForgetOptions Ignore<TException>() where TException : Exception
    {
        ignored.Add(typeof(TException));
        return this;
    }

    internal bool IsIgnored(Exception exception) => ignored.Exists(type => type.IsInstanceOfType(exception));
}
