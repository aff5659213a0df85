/*
 * Same lock as the ribbon variant on a different toggle-button base: setting LockToggle to true
 * (default false) makes OnToggle do nothing, freezing the checked state.
 */
using System.Windows;
using QuareFen.Wpf.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls
{
	public class LockableRadToggleButton : MSToggleButton
	{
		public static readonly DependencyProperty LockToggleProperty = DependencyProperty.Register(
			"LockToggle",
			typeof(bool),
			typeof(LockableRadToggleButton),
			new UIPropertyMetadata(false));

		protected override void OnToggle()
		{
			if (!LockToggle)
			{
				base.OnToggle();
			}
		}

		public bool LockToggle
		{
			get => (bool)GetValue(LockToggleProperty);
			set => SetValue(LockToggleProperty, value);
		}
	}
}
