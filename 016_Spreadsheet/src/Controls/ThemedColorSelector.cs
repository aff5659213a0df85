/*
 * Declares a user control with two object-typed dependency properties, BackgroundLabel and
 * NoColorLabel, both defaulting to null, and gives every instance a fixed default automation id.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
	public partial class ThemedColorSelector : UserControl
	{
		public static readonly DependencyProperty BackgroundLabelProperty;
		public static readonly DependencyProperty NoColorLabelProperty;

		public object BackgroundLabel
		{
			get
			{
				return GetValue(BackgroundLabelProperty);
			}
			set
			{
				SetValue(BackgroundLabelProperty, value);
			}
		}

		public object NoColorLabel
		{
			get
			{
				return GetValue(NoColorLabelProperty);
			}
			set
			{
				SetValue(NoColorLabelProperty, value);
			}
		}

		static ThemedColorSelector()
		{
			BackgroundLabelProperty = DependencyProperty.Register("BackgroundLabel", typeof(object), typeof(ThemedColorSelector), new PropertyMetadata(null));
			NoColorLabelProperty = DependencyProperty.Register("NoColorLabel", typeof(object), typeof(ThemedColorSelector), new PropertyMetadata(null));
			// Overriding the metadata changes the default AutomationId for every instance of this
			// type; a value set on an instance still wins.
			AutomationProperties.AutomationIdProperty.OverrideMetadata(typeof(ThemedColorSelector), new FrameworkPropertyMetadata("ThemedColorSelectorGroup"));
		}

		public ThemedColorSelector()
		{
			InitializeComponent();
		}
	}
}
