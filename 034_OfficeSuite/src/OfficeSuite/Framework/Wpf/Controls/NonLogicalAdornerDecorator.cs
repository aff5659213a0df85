using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace OfficeSuite.Framework.Wpf.Controls;

/// <summary>
/// Replacement for the adorner decorator, this will decorate the one of the children
/// but it is not affected by missing logical parent.
/// </summary>
internal class NonLogicalAdornerDecorator : AdornerDecorator
{

	/// <summary>
	/// Resolved once per type; the Child setter depends on Decorator keeping this non-public
	/// property.
	/// </summary>
	private static readonly PropertyInfo intChildPropertyInfo = typeof(Decorator).GetProperty("IntChild", BindingFlags.NonPublic | BindingFlags.Instance);

	private UIElement IntChild
	{
		get => Child;
		// Sets the child without going through the base setter, so this decorator is not assigned
		// as its logical parent.
		set => intChildPropertyInfo.SetValue(this, value);
	}

	public override UIElement Child
	{
		get => base.Child;
		set
		{
			if (base.Child != value)
			{
				RemoveVisualChild(base.Child);
				// The adorner layer is parented only while a child exists.
				RemoveVisualChild(AdornerLayer);
				IntChild = value;
				if (value != null)
				{
					AddVisualChild(value);
					AddVisualChild(AdornerLayer);
				}
				InvalidateMeasure();
			}
		}
	}

}
