using System;
using System.Text;

namespace QuareFen.Core.Contracts.Extensions;

public static class ExceptionExtensions
{
    /// <summary>The exception's type and message, then those of each inner exception, innermost last.</summary>
    public static string RecursiveMessageDump(this Exception exception)
    {
        var builder = new StringBuilder();
        for (var current = exception; current != null; current = current.InnerException)
        {
            if (builder.Length > 0)
            {
                builder.Append(" ---> ");
            }
            builder.Append(current.GetType().Name).Append(": ").Append(current.Message);
        }
        return builder.ToString();
    }
}
