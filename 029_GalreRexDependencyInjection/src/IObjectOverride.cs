/*
 * Common shape for resolve-time overrides: each exposes the object it supplies.
 */
#nullable disable

namespace OfficeSuite.DependencyInjection;

public interface IObjectOverride
{
    object Implementation { get; }
}
