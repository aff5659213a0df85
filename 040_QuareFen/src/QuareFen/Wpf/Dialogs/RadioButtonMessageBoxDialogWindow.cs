/*
 * A message box dialog that shows one radio button per RadioButtonsText entry and returns the
 * chosen index with the button result. On each content-changed event, the handler finds
 * PART_StackPanel in the template and rebuilds the buttons. It checks the one at
 * InitiallySelectedIndex, so the text and the index must be set before the content changes.
 * GetResult then scans the panel for the checked button.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Dialogs
{
	public class RadioButtonMessageBoxDialogWindow : MessageBoxDialog
	{
		public RadioButtonMessageBoxDialogWindow() : base()
		{
			AddHandler(ObservableContentPresenter.ContentChangedEvent, new RoutedEventHandler(this.OnContentPresenterContentChanged));

			// .DataContext must be set after 'AddHandler'
			this.DataContext = new object();
		}

		private StackPanel stackPanel = null;
		/// <summary>
		/// Empty by default, so if no texts are given the loop adds no buttons and the selection
		/// index stays -1.
		/// </summary>
		private string[] radioButtonsText = new string[0];
		/// <summary>
		/// A value outside 0..Length-1, such as -1, leaves no button initially checked.
		/// </summary>
		public int InitiallySelectedIndex { get; set; }
		public string[] RadioButtonsText 
		{ 
			get { return radioButtonsText; }
			set { radioButtonsText = value ?? throw new ArgumentNullException(nameof(RadioButtonsText)); }
		}

		public override object GetResult()
		{
			return new RadioButtonMessageBoxDialogResult()
			{
				MessageBoxResult = (MessageBoxResult)this.Result,
				SelectedRadioButtonIndex = GetSelectionIndex()
			};
		}

		protected void OnContentPresenterContentChanged(object sender, RoutedEventArgs e)
		{
			ContentPresenter contentPresenter = (ContentPresenter)e.OriginalSource;

			stackPanel = (StackPanel)contentPresenter.ContentTemplate.FindName("PART_StackPanel", contentPresenter);
			// Clearing first keeps a repeated content change from appending a second set of
			// buttons.
			stackPanel.Children.Clear();

			for (int i = 0; i < RadioButtonsText.Length; i++)
			{
				RadioButton radioButton = new RadioButton() { VerticalAlignment = VerticalAlignment.Top, Content = RadioButtonsText[i] };
				// Every button after the first gets 10 units of space above it.
				if (i > 0)
				{
					radioButton.Margin = new Thickness(0.0, 10.0, 0.0, 0.0);
				}
				if (i == InitiallySelectedIndex)
				{
					radioButton.IsChecked = true;
				}

				stackPanel.Children.Add(radioButton);
			}
		}

		private int GetSelectionIndex()
		{
			int result = -1;
			// Child positions match RadioButtonsText indices because the handler adds only radio
			// buttons, in order. With three buttons and the second checked, the result is 1; with
			// none checked, it is -1.
			for (int i = 0; i < stackPanel.Children.Count; ++i)
			{
				RadioButton radioButtonControl = (stackPanel.Children[i] as RadioButton);
				if (radioButtonControl != null)
				{
					if (radioButtonControl.IsChecked.GetValueOrDefault())
					{
						result = i;
						break;
					}
				}
			}

			return result;
		}
	}
}
