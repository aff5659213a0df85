/*
 * Edits a theme's twelve colors. ColorSet holds them in storage order, and ColorTitleSet shows
 * them as labelled entries in display order. Setting ColorSet runs
 * ColorSet_PropertyChangedCallback, which builds the entries through colorPickerOrder. When an
 * entry's Color changes, UpdateColorSet maps the entries back through colorPickerBackOrder and
 * assigns ColorSet, so every edit rebuilds the entries. Separately, the more-colors picker
 * remembers the palette item last chosen and, when its drop-down opens, selects the current color
 * in a palette.
 */
using QuareFen.Wpf.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Localization = QuareFen.Localization;


namespace MiraLor
{
	public partial class ThemeColorsetEditor : UserControl
	{
		public static readonly DependencyProperty ColorSetProperty =
			DependencyProperty.Register(nameof(ColorSet), typeof(List<Color>),
										typeof(ThemeColorsetEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ColorSet_PropertyChangedCallback));

		public static readonly DependencyProperty ColorTitleSetProperty =
			DependencyProperty.Register(nameof(ColorTitleSet), typeof(List<ThemeColor>),
										typeof(ThemeColorsetEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public static readonly DependencyProperty HeaderPaletteItemsProperty =
			DependencyProperty.Register(nameof(HeaderPaletteItems), typeof(IEnumerable<ColorItem>),
										typeof(ThemeColorsetEditor), new PropertyMetadata(DefaultColorPaletteItems.MainPaletteItems));

		public static readonly DependencyProperty MainPaletteItemsProperty =
			DependencyProperty.Register(nameof(MainPaletteItems), typeof(IEnumerable<ColorItem>),
										typeof(ThemeColorsetEditor), new PropertyMetadata(DefaultColorPaletteItems.ThemePaletteItems));

		public static readonly DependencyProperty StandardPaletteItemsProperty =
			DependencyProperty.Register(nameof(StandardPaletteItems), typeof(IEnumerable<ColorItem>),
										typeof(ThemeColorsetEditor), new PropertyMetadata(DefaultColorPaletteItems.StandardPaletteItems));


		/// <summary>
		/// Labels in display order, indexed by display position; only their ThemeColorName is read.
		/// </summary>
		private static ThemeColor[] themeColors = new[]
																  {
																		new ThemeColor{ ThemeColorName = Localization.Resources.SharedStrings.ThemeColor_Dark1 },
																		new ThemeColor { ThemeColorName = Localization.Resources.SharedStrings.ThemeColor_Light1 },
																		new ThemeColor { ThemeColorName = Localization.Resources.SharedStrings.ThemeColor_Dark2 },
																		new ThemeColor { ThemeColorName = Localization.Resources.SharedStrings.ThemeColor_Light2 },
																		new ThemeColor { ThemeColorName = Localization.Resources.SharedStrings.ThemeColor_HyperLink },
																		new ThemeColor { ThemeColorName = Localization.Resources.SharedStrings.ThemeColor_FollowedHyperlink },
																		new ThemeColor { ThemeColorName = Localization.Resources.SharedStrings.ThemeColor_Accent1 },
																		new ThemeColor { ThemeColorName = Localization.Resources.SharedStrings.ThemeColor_Accent2 },
																		new ThemeColor { ThemeColorName = Localization.Resources.SharedStrings.ThemeColor_Accent3 },
																		new ThemeColor { ThemeColorName = Localization.Resources.SharedStrings.ThemeColor_Accent4 },
																		new ThemeColor { ThemeColorName = Localization.Resources.SharedStrings.ThemeColor_Accent5 },
																		new ThemeColor { ThemeColorName = Localization.Resources.SharedStrings.ThemeColor_Accent6 }
																  };

		/// <summary>
		/// Maps display position to storage slot: display 4 reads slot 10 (Hyperlink), and display
		/// 6 reads slot 4 (Accent1).
		/// </summary>
		private static int[] colorPickerOrder = new[]
		{
			0, // Dark1
			1, // Light1
			2, // Dark2
			3, // Light2
			10,// Hyperlink
			11, //Followed Hyperlink
			4, // Accent1
			5, // Accent2
			6, // Accent3
			7, // Accent4
			8, // Accent5
			9 //Accent6
};
		/// <summary>
		/// Inverse of colorPickerOrder, mapping storage slot to display position: slot 4 (Accent1)
		/// reads display 6 and slot 10 (Hyperlink) reads display 4. The two arrays must be changed
		/// together.
		/// </summary>
		private static int[] colorPickerBackOrder = new[]
		{
			0, // Dark1
			1, // Light1
						2, // Dark2
						3, // Light2
			6, // Accent1
			7, // Accent2
			8, // Accent3
			9, // Accent4
			10, // Accent5
			11, //Accent6
			4,// Hyperlink
			5, // Followed Hyperlink
};
		/// <summary>
		/// Item last picked in any palette of the more-colors drop-down; Item_DropDownOpened uses
		/// it to prefer a palette whose items share its type.
		/// </summary>
		private object EditorSelectedItem { get; set; }

		public ThemeColorsetEditor()
		{
			// Set before InitializeComponent, so the callback runs at once and ColorTitleSet
			// starts as an empty list.
			ColorSet = new List<Color>();
			InitializeComponent();
		}

		public List<Color> ColorSet
		{
			get { return (List<Color>)GetValue(ColorSetProperty); }
			set { SetValue(ColorSetProperty, value); }
		}


		public IEnumerable<ColorItem> HeaderPaletteItems
		{
			get { return (IEnumerable<ColorItem>)GetValue(HeaderPaletteItemsProperty); }
			set { SetValue(HeaderPaletteItemsProperty, value); }
		}

		public IEnumerable<ColorItem> MainPaletteItems
		{
			get { return (IEnumerable<ColorItem>)GetValue(MainPaletteItemsProperty); }
			set { SetValue(MainPaletteItemsProperty, value); }
		}

		public IEnumerable<ColorItem> StandardPaletteItems
		{
			get { return (IEnumerable<ColorItem>)GetValue(StandardPaletteItemsProperty); }
			set { SetValue(StandardPaletteItemsProperty, value); }
		}

		internal List<ThemeColor> ColorTitleSet
		{
			get { return (List<ThemeColor>)GetValue(ColorTitleSetProperty); }
			set { SetValue(ColorTitleSetProperty, value); }
		}

		private static void ThemeColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only Color changes of entries built by the callback (a ThemeColorUpdater with an
			// editor) are written back; changes to other properties are ignored.
			if (e.PropertyName == nameof(ThemeColor.Color))
			{
				if (sender is ThemeColorUpdater item)
				{
					if (item.ThemeColorEditor != null)
					{
						item.ThemeColorEditor.UpdateColorSet();
					} 
				}
			}
		}

		private static void ColorSet_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var current = d as ThemeColorsetEditor;
			if (current == null)
				return;

			if (e.NewValue != null)
			{
				var colorset = e.NewValue as List<Color>;
				if (colorset != null)
				{
					var returnValue = new List<ThemeColor>();
					// Assumes twelve colors: position i takes its label from themeColors[i] and
					// its color from slot colorPickerOrder[i], so for i = 4 the Hyperlink label
					// gets colorset[10].
					for (int i = 0; i < colorset.Count; i++)
					{
						ThemeColorUpdater item = new ThemeColorUpdater(current)
						{
							LocalizationName = ThemeColorsetEditor.themeColors[i].ThemeColorName,
							Color = colorset[colorPickerOrder[i]]
						};

						item.LocalizationName = item.LocalizationName + '\u00A0'; //space here will be a non breaking space

						returnValue.Add(item);
						// Subscribed after the initializer has set Color, so building the entries
						// does not write ColorSet back.
						item.PropertyChanged += new PropertyChangedEventHandler(ThemeColor_PropertyChanged);
					}
					current.ColorTitleSet = returnValue;
					return;
				}
			}
			else
			{
				// A null ColorSet leaves an empty entry list rather than null.
				current.ColorTitleSet = new List<ThemeColor>();
			}
		}

		private void UpdateColorSet()
		{
			List<Color> returnValue = new List<Color>();
			// Slot i reads the entry at display position colorPickerBackOrder[i]; assigning
			// ColorSet then rebuilds all entries, replacing the one just edited.
			for (int i = 0; i < this.ColorTitleSet.Count(); i++) { returnValue.Add(this.ColorTitleSet[colorPickerBackOrder[i]].Color); }
			this.ColorSet = returnValue;
		}

		private void RadColorPickerMoreColors_Loaded(object sender, RoutedEventArgs e)
		{
			// The DropDownButton inside the more-colors control hosts the palettes, and both
			// handlers are hooked here when it loads.
			DropDownButton item = (sender as ColorPickerMoreColors).FindChildByType<DropDownButton>();
			MSColorPalettes Selector = item.DropDownContent as MSColorPalettes;
			if (Selector != null)
			{
				Selector.SelectedItemChanged += Selector_SelectedItemChanged;
			}
			item.DropDownOpened += Item_DropDownOpened;
		}

		private void Selector_SelectedItemChanged(object sender, EventArgs e)
		{
			var selector = sender as MSColorPalettes;
			if (selector != null)
			{
				EditorSelectedItem = selector.SelectedItem;
			}
		}

		private void Item_DropDownOpened(object sender, RoutedEventArgs e)
		{
			var item = sender as DropDownButton;
			if (item != null)
			{
				var Selector = item.DropDownContent as MSColorPalettes;
				if (Selector != null)
				{
				var selectedColor = (Color)item.Content;
						var childs = Selector.ChildrenOfType<MSColorPalette>();
						if (childs != null)
						{
							bool foundItem = false;
							// Palettes are scanned in order. The first one holding an item of the
							// current color gets that item selected, and every later palette is
							// cleared; earlier palettes without a match keep whatever selection
							// they had.
							foreach (MSColorPalette colorPalette in childs)
							{

								IList<ColorItem> colorItems = colorPalette.Items.Cast<ColorItem>().ToList();
								// When the remembered pick has the current color, a palette only
								// matches if its first item has the same type as that pick. The
								// color is then shown in a palette of the pick's item type rather
								// than in the first palette holding it.
								if (EditorSelectedItem != null &&( EditorSelectedItem as ColorItem)?.Color == selectedColor)
								{
									if (!foundItem)
									{

										if (colorItems.Any(c => c.Color == selectedColor) && EditorSelectedItem?.GetType() == colorPalette.Items.GetItemAt(0).GetType())
										{
											// Equivalent to the first item of that color.
											int idx = colorItems.IndexOf(colorItems.Where(c => c.Color == selectedColor).First());
											colorPalette.SelectedItem = colorItems.ElementAt(idx);
											foundItem = true;
										}
									}
									else
									{
										colorPalette.SelectedItem = null;
									}
								}
								else
								{
									if (!foundItem)
									{
										if (colorItems.Any(c => c.Color == selectedColor))
										{
											int idx = colorItems.IndexOf(colorItems.Where(c => c.Color == selectedColor).First());
											colorPalette.SelectedItem = colorItems.ElementAt(idx);
											foundItem = true;
										}
									}
									else
									{
										colorPalette.SelectedItem = null;
									}
								}
							}
						}

				}
			}
		}
	}
}
