/*
 * Sample control holding a theme color list; each instance starts with its own copy of a fixed
 * twelve-color set, assigned before InitializeComponent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace MiraLor
{
	public partial class ThemeColorsetSample : UserControl
	{
		/// <summary>
		/// The default value is null and no change callback is registered, so assigning ColorSet
		/// only stores the list.
		/// </summary>
		public static readonly DependencyProperty ColorSetProperty =
			DependencyProperty.Register(nameof(ColorSet), typeof(List<Color>),
										typeof(ThemeColorsetSample), new PropertyMetadata(default(PropertyChangedCallback)));

		private static Color[] colorsetOffice = new[]
														  {
															  Colors.Black, Colors.White, 
															  Colors.RoyalBlue, Colors.LightGray,
															  Colors.Blue, Colors.Orange,
															  Colors.Gold, Colors.CadetBlue,
															  Colors.LawnGreen, Colors.White,
															  Colors.DarkBlue, Colors.Purple
														  };

		public ThemeColorsetSample()
		{
			// Copied so that changes to an instance's list never reach the shared static array.
			ColorSet = new List<Color>(colorsetOffice.ToList());
			InitializeComponent();
		}

		public List<Color> ColorSet
		{
			get { return (List<Color>)GetValue(ColorSetProperty); }
			set
			{
				SetValue(ColorSetProperty, value);
			}
		}
	}

}
