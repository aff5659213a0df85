#nullable disable

namespace OfficeSuite.DependencyInjection;

/// <summary>
/// A scope typed by what it serves (an account kind, the mail composer, ...). Covariant, so the
/// callbacks registered for IServiceScope&lt;IAccount&gt; also run on an account kind's scope.
/// </summary>
public interface IServiceScope<out TScope> : IServiceScope
{
}
