/*
 * Per-element state is the handler delegate kept in a private attached property, so that exact
 * instance can later be removed from the property descriptor. Setting Command subscribes that
 * handler to value changes of ThemesManager.ApplicationCurrentTheme and hooks Loaded and Unloaded.
 * Unloaded detaches the handler; Loaded reattaches it and runs the command once. Elements that are
 * not FrameworkElements are ignored.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using QuareFen.Wpf.Themes;

namespace QuareFen.Wpf.Controls.Themes
{
	/// <summary>
	/// Attached behaviour that runs Command with the element's current application theme whenever
	/// ThemesManager.ApplicationCurrentTheme changes on that element while it is loaded, and on Loaded.
	/// </summary>
	public static class ThemeChangeBehavior
	{
		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(ThemeChangeBehavior), new PropertyMetadata(null, OnCommandChanged));

		private static readonly DependencyProperty ThemeChangedHandlerProperty =
			DependencyProperty.RegisterAttached( "ThemeChangedHandler", typeof(EventHandler), typeof(ThemeChangeBehavior));

		public static void SetCommand(DependencyObject element, ICommand value)
		{
			element.SetValue(CommandProperty, value);
		}

		public static ICommand GetCommand(DependencyObject element)
		{
			return (ICommand)element.GetValue(CommandProperty);
		}

		private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not FrameworkElement element)
			{
				return;
			}

			var dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ThemesManager.ApplicationCurrentThemeProperty, typeof(DependencyObject));
			// The previous handler is removed first, so replacing one command with another never
			// leaves two listeners on the element.
			if (e.OldValue != null)
			{
				var themeChangedHandler = GetThemeChangedHandler( element );
				if (themeChangedHandler != null)
				{
					dependencyPropertyDescriptor?.RemoveValueChanged( element, themeChangedHandler );
				}
			}
            
			if (e.NewValue is ICommand)
			{
				// The closure captures the element, so the descriptor's subscription keeps a
				// reference to it until RemoveValueChanged runs.
				EventHandler themeChangedHandler = (sender, args) =>
				{
					ExecuteCommand( element );
				};
				
				dependencyPropertyDescriptor?.AddValueChanged(element, themeChangedHandler);
				SetThemeChangedHandler(element, themeChangedHandler);
				// Removing before adding keeps each hook subscribed once, however many times
				// Command is set on the element.
				element.Unloaded -= OnElementUnloaded;
				element.Unloaded += OnElementUnloaded;
				element.Loaded -= OnElementLoaded;
				element.Loaded += OnElementLoaded;
			}
		}
		
		/// <summary>
		/// The element's current theme is both the CanExecute and the Execute argument; a null
		/// command does nothing.
		/// </summary>
		private static void ExecuteCommand(FrameworkElement element)
		{
			var command = GetCommand( element );
			var argument = ThemesManager.GetApplicationCurrentTheme(element);

			if(command != null && command.CanExecute( argument ))
			{
				command.Execute(argument);
			}
		}

		/// <summary>
		/// Detaching on unload drops the descriptor's reference to the handler while the element is
		/// out of the tree.
		/// </summary>
		private static void OnElementUnloaded(object sender, RoutedEventArgs e)
		{
			var element = (FrameworkElement)sender;
			var themeChangedHandler = GetThemeChangedHandler(element);
			if (themeChangedHandler != null)
			{
				DependencyPropertyDescriptor.FromProperty(ThemesManager.ApplicationCurrentThemeProperty, typeof(DependencyObject))?.RemoveValueChanged(element, themeChangedHandler);
			}
		}

		private static void OnElementLoaded(object sender, RoutedEventArgs e)
		{
			var element = (FrameworkElement)sender;
			var themeChangedHandler = GetThemeChangedHandler(element);
			if (themeChangedHandler != null && GetCommand(element) != null)
			{
				var descriptor = DependencyPropertyDescriptor.FromProperty(ThemesManager.ApplicationCurrentThemeProperty, typeof(DependencyObject));
				// Remove-then-add keeps exactly one subscription, including on the first Loaded
				// after Command was set, when the handler is already attached.
				descriptor?.RemoveValueChanged(element, themeChangedHandler);
				descriptor?.AddValueChanged(element, themeChangedHandler);
				// The theme may have changed while unloaded and unwatched.
				ExecuteCommand(element);
			}
		}

		private static void SetThemeChangedHandler(DependencyObject element, EventHandler value)
		{
			element.SetValue(ThemeChangedHandlerProperty, value);
		}

		private static EventHandler GetThemeChangedHandler(DependencyObject element)
		{
			return (EventHandler)element.GetValue(ThemeChangedHandlerProperty);
		}
	}
}
