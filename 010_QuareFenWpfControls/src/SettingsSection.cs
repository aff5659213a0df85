/*
 * A control whose XAML child elements go into Content through the ContentProperty attribute. Once
 * the template is applied, they are exposed through ItemsSource for the template to show alongside
 * Title.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace QuareFen.Wpf.Controls
{
	[ContentProperty( nameof( Content ) )]
	public class SettingsSection : Control
	{
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register( nameof( Title ), typeof(string), typeof(SettingsSection), new PropertyMetadata() );

		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register( nameof( ItemsSource ), typeof(IEnumerable), typeof(SettingsSection), new PropertyMetadata(null) );

		public string Title
		{
			get { return (string)GetValue( TitleProperty ); }
			set { SetValue( TitleProperty, value ); }
		}

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue( ItemsSourceProperty ); }
			set { SetValue( ItemsSourceProperty, value ); }
		}

		private IList content;

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[Bindable( true )]
		public IList Content
		{
			get
			{
				// Created on first read and never replaced, since there is no setter; XAML adds
				// children into this same list.
				if( content == null )
				{
					content = new List<object>();
				}

				return content;
			}
		}

		public override void OnApplyTemplate()
		{
			// Uses the backing field rather than Content, so if Content was never read ItemsSource
			// becomes null; this also replaces any value or binding set on ItemsSource before.
			ItemsSource = content;
		}
	}
}
