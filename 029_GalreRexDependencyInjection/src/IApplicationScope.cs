#nullable disable

namespace OfficeSuite.DependencyInjection;

/// <summary>
/// The root scope of a program: its registrations and the child scopes made from it.
/// </summary>
public interface IApplicationScope : IServiceScope
{
}
