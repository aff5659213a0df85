/*
 * Behavior that shows a text badge over a ToggleButton while the button is unchecked and BadgeText
 * is not empty. The badge is a LabelWithArrow inside a MonetizationTabBadgeAdorner. Setup runs
 * when the button loads, or at once if it is already loaded: it finds the element to adorn and its
 * adorner layer, then watches IsChecked through a property descriptor. Each IsChecked change adds
 * or removes the adorner. Unloaded and detaching run Cleanup, which stops the watching, removes
 * the adorner and clears the cached element and layer.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.Controls.MonetizationTab;

namespace QuareFen.Wpf.Controls.Behaviors
{
	public class MonetizationTabBadgeAdornerBehavior : Behavior<ToggleButton>
	{
		/// <summary>
		/// These four fields hold the state of one load cycle, and Cleanup resets them.
		/// </summary>
		AdornerLayer adornerLayer;
		FrameworkElement adornedElement;
		Adorner adorner;
		DependencyPropertyDescriptor checkedPropDescriptor;

		#region props
		/// <summary>
		/// With no change callback, a new BadgeText is used only the next time the adorner is
		/// created.
		/// </summary>
		public static readonly DependencyProperty BadgeTextProperty =
			DependencyProperty.Register(nameof(BadgeText),
				typeof(string),
				typeof(MonetizationTabBadgeAdornerBehavior),
				new PropertyMetadata(null));

		public string BadgeText
		{
			get { return (string)GetValue(BadgeTextProperty); }
			set { SetValue(BadgeTextProperty, value); }
		}

		/// <summary>
		/// Both offsets are copied into the adorner when it is created, so a later change does not
		/// move a badge already shown.
		/// </summary>
		public double OffsetX { get; set; } = -6;
		public double OffsetY { get; set; }
		#endregion props

		protected override void OnAttached()
		{
			base.OnAttached();

			if (AssociatedObject.IsLoaded)
			{
				InitializeAdorner();
			}

			AssociatedObject.Loaded += AssociatedObject_Loaded;
			AssociatedObject.Unloaded += AssociatedObject_Unloaded;
		}

		private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
		{
			InitializeAdorner();
		}

		private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
		{
			Cleanup();
		}

		private void InitializeAdorner()
		{
			// The null checks stop a repeated Loaded from subscribing to IsChecked twice.
			if (checkedPropDescriptor == null && adornedElement == null)
			{
				if (TryFindTextBlockToAdorn(out adornedElement) && TryGetMainContentAdornerLayer(adornedElement, out adornerLayer))
				{
					checkedPropDescriptor =
						DependencyPropertyDescriptor.FromProperty(ToggleButton.IsCheckedProperty, typeof(ToggleButton));

					checkedPropDescriptor.AddValueChanged(AssociatedObject, ToggleButtonCheckedChanged);
					// Sets the initial badge state without waiting for a first IsChecked change.
					AddOrRemoveAdorner(AssociatedObject);
				}
			}
		}

		protected override void OnDetaching()
		{
			Cleanup();

			AssociatedObject.Loaded -= AssociatedObject_Loaded;
			AssociatedObject.Unloaded -= AssociatedObject_Unloaded;

			base.OnDetaching();
		}

		private void ToggleButtonCheckedChanged(object sender, EventArgs e)
		{
			if (sender is ToggleButton toggleButton)
			{
				AddOrRemoveAdorner(toggleButton);
			}
		}

		private void AddOrRemoveAdorner(ToggleButton toggleButton)
		{
			var isChecked = toggleButton.IsChecked;
			// A null IsChecked, as on a three-state button, hides the badge just like checked
			// does.
			if (isChecked.HasValue && !isChecked.Value && !string.IsNullOrEmpty(BadgeText))
			{
				AddAdorner();
			}
			else
			{
				RemoveAdorner();
			}
		}

		bool TryGetMainContentAdornerLayer(FrameworkElement addornedElement, out AdornerLayer adornerLayer)
		{
			adornerLayer = AdornerLayer.GetAdornerLayer(addornedElement);

			return adornerLayer != null;
		}

		/// <summary>
		/// Uses a TextBlock found under the button and falls back to the button itself, so it
		/// returns true whenever the behavior is attached.
		/// </summary>
		bool TryFindTextBlockToAdorn(out FrameworkElement addornedEelement)
		{
			addornedEelement = AssociatedObject.FindChildByType<System.Windows.Controls.TextBlock>();
			if (addornedEelement == null)
			{
				addornedEelement = AssociatedObject;
			}

			return addornedEelement != null;
		}

		private void RemoveAdorner()
		{
			if (adorner != null && adornerLayer != null)
			{
				adornerLayer.Remove(adorner);
				adorner = null;
			}
		}

		private void AddAdorner()
		{
			// The adorner == null check keeps the badge count at one at most.
			if (adornerLayer != null && adornedElement != null && adorner == null)
			{
				var label = new LabelWithArrow();
				// Resource references are used instead of fixed brushes, so the label's colors
				// follow changes to those resources.
				label.SetResourceReference(LabelWithArrow.LabelBackgroundProperty, "SaveMoreLabelBackgroundBrush");
				label.SetResourceReference(LabelWithArrow.ForegroundProperty, "SaveMoreLabelForegroundBrush");
				label.LabelText = BadgeText;
				// Bindings inside the label resolve against the same data as the adorned element.
				label.DataContext = adornedElement.DataContext;

				adorner = new MonetizationTabBadgeAdorner(adornedElement, label)
				{
					OffsetX = OffsetX,
					OffsetY = OffsetY
				};

				adornerLayer.Add(adorner);
			}
		}

		/// <summary>
		/// Also run from OnDetaching. Every step checks for null first, so a second call after
		/// Unloaded does nothing more.
		/// </summary>
		void Cleanup()
		{
			if (checkedPropDescriptor != null)
			{
				checkedPropDescriptor.RemoveValueChanged(AssociatedObject, ToggleButtonCheckedChanged);
				checkedPropDescriptor = null;
			}

			RemoveAdorner();

			adornedElement = null;
			adornerLayer = null;
		}
	}
}
