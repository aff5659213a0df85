using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace OfficeSuite.Framework.DataBinding;

/// <summary>
/// Keeps a property equal to another object's property: each change that the source raises through
/// <see cref="INotifyPropertyChanged"/> is copied to the target. The binding lives as long as its
/// owner keeps it, until it is disposed.
/// </summary>
public class Binding : IDisposable
{
    private readonly object source;
    private readonly PropertyInfo sourceProperty;
    private readonly object target;
    private readonly PropertyInfo targetProperty;

    private Binding(MemberExpression source, MemberExpression target)
    {
        this.source = Owner(source);
        sourceProperty = (PropertyInfo)source.Member;
        this.target = Owner(target);
        targetProperty = (PropertyInfo)target.Member;
        ((INotifyPropertyChanged)this.source).PropertyChanged += OnSourceChanged;
    }

    /// <summary>
    /// Binds <paramref name="target"/> (as in () => this.Count) to <paramref name="source"/> (as in
    /// () => list.Count), setting it to <paramref name="initialValue"/> first.
    /// </summary>
    public static Binding BindOneWay<T>(Expression<Func<T>> source, Expression<Func<T>> target, T initialValue)
    {
        var binding = new Binding(Member(source), Member(target));
        binding.targetProperty.SetValue(binding.target, initialValue);
        return binding;
    }

    public void Dispose() => ((INotifyPropertyChanged)source).PropertyChanged -= OnSourceChanged;

    private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
    {
        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == sourceProperty.Name)
        {
            targetProperty.SetValue(target, sourceProperty.GetValue(source));
        }
    }

    private static MemberExpression Member<T>(Expression<Func<T>> expression)
    {
        var body = expression.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : expression.Body;
        if (body is MemberExpression { Member: PropertyInfo } member)
        {
            return member;
        }

        throw new ArgumentException($"The expression {expression} does not read a property.", nameof(expression));
    }

    private static object Owner(MemberExpression member) =>
        Expression.Lambda<Func<object>>(Expression.Convert(member.Expression, typeof(object))).Compile()();
}
