/*
 * Turns a TextBox into a port-number field through the attached IsPort property. Setting it true
 * hooks the typing, paste, focus-loss and unload handlers and limits the length to five
 * characters. Setting it false unhooks them and sets MaxLength back to 0, which lifts the limit.
 * Typed and pasted text must consist only of ASCII digits. Whitespace-only content is cleared when
 * focus leaves.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Wizard.AttachedProperties
{
	public static class TextBoxValidation
	{
		public static readonly DependencyProperty IsPortProperty = DependencyProperty.RegisterAttached("IsPort", typeof(bool), typeof(TextBoxValidation), new UIPropertyMetadata(false, IsPortChanged));

		/// <summary>
		/// Matches one or more ASCII digits with nothing else, so "8080" passes while "80a", " 80"
		/// and the empty string fail.
		/// </summary>
		private static readonly Regex Regex = new Regex("^[0-9]{1,}$", RegexOptions.Compiled);

		public static bool GetIsPort(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsPortProperty);
		}

		public static void SetIsPort(DependencyObject obj, bool value)
		{
			obj.SetValue(IsPortProperty, value);
		}

		private static void PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Marking the event handled stops the typed characters from reaching the box, so any
			// non-digit keystroke is dropped.
			e.Handled = !Regex.IsMatch(e.Text);
		}

		private static void LostFocus(object sender, RoutedEventArgs e)
		{
			TextBox textBox;
			if ((textBox = sender as TextBox) != null && string.IsNullOrWhiteSpace(textBox.Text))
			{
				// Whitespace-only input such as "  " is replaced, so no spaces are left in the
				// field.
				textBox.Text = null;
			}
		}

		private static void Paste(object sender, DataObjectPastingEventArgs e)
		{
			if (e.DataObject.GetDataPresent(typeof(string)))
			{
				string text = (string)e.DataObject.GetData(typeof(string));
				if (!Regex.IsMatch(text))
				{
					e.CancelCommand();
				}
			}
			else
			{
				// A paste with no string data, such as an image or files, is always rejected.
				e.CancelCommand();
			}
		}

		/// <summary>
		/// Detaches the handlers when the box unloads, so the static handlers do not keep running
		/// for it. If the same box is loaded again while IsPort is still set, they are attached
		/// again.
		/// </summary>
		private static void Unloaded(object sender, RoutedEventArgs e)
		{
			TextBox textBox;
			if ((textBox = sender as TextBox) != null)
			{
				RemoveHandlers(textBox);
				textBox.Loaded -= Loaded;
				textBox.Loaded += Loaded;
			}
		}

		private static void Loaded(object sender, RoutedEventArgs e)
		{
			TextBox textBox;
			if ((textBox = sender as TextBox) != null)
			{
				textBox.Loaded -= Loaded;
				if (GetIsPort(textBox))
				{
					// Clearing any handlers still attached first means each one ends up subscribed
					// exactly once.
					RemoveHandlers(textBox);
					textBox.Unloaded += Unloaded;
					textBox.PreviewTextInput += PreviewTextInput;
					textBox.LostFocus += LostFocus;
					DataObject.AddPastingHandler(textBox, Paste);
				}
			}
		}

		private static void IsPortChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			TextBox textBox;
			if ((textBox = dependencyObject as TextBox) != null)
			{
				if ((bool)e.NewValue)
				{
					textBox.Unloaded += Unloaded;
					textBox.PreviewTextInput += PreviewTextInput;
					textBox.LostFocus += LostFocus;
					DataObject.AddPastingHandler(textBox, Paste);
					textBox.MaxLength = 5;
				}
				else
				{
					RemoveHandlers(textBox);
					textBox.MaxLength = 0;
				}
			}
		}

		private static void RemoveHandlers(TextBox textBox)
		{
			textBox.Unloaded -= Unloaded;
			textBox.PreviewTextInput -= PreviewTextInput;
			textBox.LostFocus -= LostFocus;
			DataObject.RemovePastingHandler(textBox, Paste);
		}
	}
}
