/*
 * Ribbon toggle button whose toggling can be blocked: while LockToggle is true, OnToggle skips the
 * base call, so the checked state stays as it is.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls
{
	public class LockableRadRibbonToggleButton : RadRibbonToggleButton
	{
		public static readonly DependencyProperty LockToggleProperty = DependencyProperty.Register(
			"LockToggle",
			typeof(bool),
			typeof(LockableRadRibbonToggleButton),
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
