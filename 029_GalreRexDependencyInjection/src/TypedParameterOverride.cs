/*
 * Directs a value to a constructor parameter by type, limited to one target class; the interface's
 * Implementation returns Value through an explicit implementation.
 */
#nullable disable

using System;

namespace OfficeSuite.DependencyInjection;

public sealed class TypedParameterOverride : IObjectOverride
{
    private TypedParameterOverride(Type targetType, Type parameterType, object value)
    {
        this.TargetType = targetType;
        this.ParameterType = parameterType;
        this.Value = value;
    }

    public Type TargetType { get; }
    public Type ParameterType { get; }
    public object Value { get; }
    object IObjectOverride.Implementation => this.Value;

    /// <summary>
    /// Runtime-type form: a null parameterType throws, while value may be null and is not checked
    /// against parameterType.
    /// </summary>
    public static TypedParameterOverride On<TTarget>(Type parameterType, object value)
    {
        if (parameterType == null) throw new ArgumentNullException(nameof(parameterType));
        return new TypedParameterOverride(typeof (TTarget), parameterType, value);
    }

    /// <summary>
    /// Both types come from type arguments, so the value's static type fixes ParameterType.
    /// </summary>
    public static TypedParameterOverride On<TTarget, TParameter>(TParameter value) => new TypedParameterOverride(typeof (TTarget), typeof (TParameter), value);
}
