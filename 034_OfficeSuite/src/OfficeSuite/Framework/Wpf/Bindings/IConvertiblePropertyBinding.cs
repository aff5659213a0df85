/*
 * Fluent step that adds a source-to-target conversion; a ConvertBack step can follow it.
 */
using System;

namespace OfficeSuite.Framework.Wpf.Bindings;
public interface IConvertiblePropertyBinding<TFromProperty, TToProperty> : IBinding
{
    IConvertibleBackPropertyBinding<TFromProperty, TToProperty> Convert(Func<TFromProperty, TToProperty> convert);
}
