/*
 * Pairs an object with the type it stands in for; With records the compile-time type argument, so
 * With<IFoo>(foo) yields OverrideType IFoo, not foo's runtime class.
 */
#nullable disable

using System;

namespace OfficeSuite.DependencyInjection;

public class DependencyOverride : IObjectOverride
{
    private DependencyOverride(object implementation, Type overrideType)
    {
        this.Implementation = implementation;
        this.OverrideType = overrideType;
    }

    public object Implementation { get; }

    public Type OverrideType { get; }

    public static DependencyOverride With<TAbstraction>(TAbstraction implementation) => new(implementation, typeof (TAbstraction));
}
