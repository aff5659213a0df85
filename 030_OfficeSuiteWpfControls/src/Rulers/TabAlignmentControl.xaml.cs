/*
 * A click-to-cycle control for choosing a tab alignment. Assigning States fills xStatesGrid with
 * one image per alignment, shows the first image and selects the first alignment. Each press
 * followed by a release on the control moves SelectedAlignment to the next entry in States,
 * wrapping at the end, and shows the matching image. ShowImage depends on grid child i being the
 * image for States[i].
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using QuareFen.Wpf.ResourceResolution;

namespace OfficeSuite.Wpf.Controls.Rulers;

public partial class TabAlignmentControl : UserControl
{
	public static readonly DependencyProperty SelectedAlignmentProperty =
		DependencyProperty.Register("SelectedAlignment", typeof(TabAlignment), typeof(TabAlignmentControl));
	public TabAlignment SelectedAlignment
	{
		get => (TabAlignment)GetValue(SelectedAlignmentProperty);
		set => SetValue(SelectedAlignmentProperty, value);
	}

	public static readonly DependencyProperty StateImagesProperty =
		DependencyProperty.Register("States", typeof(System.Collections.Generic.IList<TabAlignment>), typeof(TabAlignmentControl), new PropertyMetadata(default(System.Collections.Generic.IList<TabAlignment>), new PropertyChangedCallback(StatesChanged)));
	public System.Collections.Generic.IList<TabAlignment> States
	{
		get => (System.Collections.Generic.IList<TabAlignment>)GetValue(StateImagesProperty);
		set => SetValue(StateImagesProperty, value);
	}

	public TabAlignmentControl()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Set by MouseDown and cleared on every MouseUp, so a release only counts when the press began
	/// on this control.
	/// </summary>
	private bool mouseDown;
	private void userControl_MouseUp(object sender, MouseButtonEventArgs e)
	{
		if (mouseDown)
		{
			// First throws if SelectedAlignment is not in States. For example, with [Left, Center,
			// Right] and Right selected, i is 2, so (2+1) % 3 gives 0 and Left is chosen.
			var i = States.IndexOf(States.First(x => x == SelectedAlignment));
			i = (i + 1) % States.Count;
			SelectedAlignment = States[i];

			ShowImage(i);
		}

		mouseDown = false;
	}

	private void userControl_MouseDown(object sender, MouseButtonEventArgs e)
	{
		mouseDown = true;
	}

	private static void StatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		TabAlignmentControl ctrl = d as TabAlignmentControl;
		if (ctrl != null)
		{
			// Only the first image is visible. The rest are added hidden so they can be switched
			// on later by index.
			for (int i = 0, count = ctrl.States.Count; i < count; i++)
			{
				ctrl.xStatesGrid.Children.Add(new Image
				{
					Source = DpiAwareImageTools.LoadImage(ImageKeyFor(ctrl.States[i]), "png"),
					Visibility = (i == 0) ? Visibility.Visible : Visibility.Hidden
				});
			}
			// First throws when States is empty.
			ctrl.SelectedAlignment = ctrl.States.First();
		}
	}

	/// <summary>
	/// An alignment with no mapping produces a null image key.
	/// </summary>
	private static string ImageKeyFor(TabAlignment ta) =>
		ta switch {
			TabAlignment.Bar => "TabAlignmentBar",
			TabAlignment.Decimal => "TabAlignmentDecimal",
			TabAlignment.Center => "TabAlignmentCenter",
			TabAlignment.Right => "TabAlignmentRight",
			TabAlignment.Left => "TabAlignmentLeft",
			_ => null
		};

	private void ShowImage(int idx)
	{
		for (int i = 0, count = States.Count; i < count; i++)
		{
			// Every image other than idx is hidden, not collapsed, so the grid keeps its size.
			xStatesGrid.Children[i].Visibility =
					(i == idx) ? Visibility.Visible : Visibility.Hidden;
		}
	}
}
