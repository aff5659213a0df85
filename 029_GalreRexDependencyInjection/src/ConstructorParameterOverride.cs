/*
 * Wraps an object with a constructor parameter name so it can travel as an IObjectOverride;
 * instances come only from With, which takes the name first and the object second.
 */
#nullable disable

namespace OfficeSuite.DependencyInjection;

public class ConstructorParameterOverride : IObjectOverride
{
    private ConstructorParameterOverride(object implementation, string parameterName)
    {
        this.Implementation = implementation;
        this.ParamterName = parameterName;
    }

    public object Implementation { get; }

    public string ParamterName { get; }

    public static ConstructorParameterOverride With(string parameterName, object dependency) => new(dependency, parameterName);
}
