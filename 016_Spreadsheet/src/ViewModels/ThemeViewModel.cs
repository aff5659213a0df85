/*
 * Fills the theme palettes from the spreadsheet engine: one color per theme color name for the
 * header row, and every shade of each name, flattened in name order, for the main palette.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MiraLor.Localization;
using QuareFen.Wpf.Controls;
using System.Windows.Media;
using ColorItem = MiraLor.ColorItem;

namespace Spreadsheet.ViewModels
{
	public class ThemeViewModel : INotifyPropertyChanged
	{

		public event PropertyChangedEventHandler PropertyChanged;

		private void RaisePropertyChanged(string name)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// If the engine returns no names, both palettes keep their previous values.
		/// </summary>
		internal void LoadThemeColors()
		{
			var themeColorNames = ExcelLibInterop.ExcelLib.getThemeColorNames();
			if (themeColorNames != null)
			{
				ThemeColorsViewModel.HeaderPaletteColors = LoadHeaderPalette(themeColorNames);
				ThemeColorsViewModel.MainPaletteColors = LoadMainPalette(themeColorNames);
			}
		}
		
		/// <summary>
		/// Unpacks a 32-bit ARGB value from the high byte down: 0x80FF0000 gives alpha 128, red
		/// 255, and green and blue 0.
		/// </summary>
		private ColorItem getThemeColorRGB(string themeColorName)
		{
			var color = ExcelLibInterop.ExcelLib.getThemeColorRGB(themeColorName);
			var retVal = new ColorItem(
		Color.FromArgb((byte)((color >> 24) & 0xFF), (byte)((color >> 16) & 0xFF), (byte)((color >> 8) & 0xFF), (byte)(color & 0xFF)), null);
			return retVal;
		}
	
		/// <summary>
		/// Both palettes are lazy LINQ queries, so the engine is asked for colors whenever they are
		/// enumerated.
		/// </summary>
		IEnumerable<ColorItem> LoadHeaderPalette(IEnumerable<string> colorNames)
		{
			return colorNames.Select(getThemeColorRGB);
		}

		IEnumerable<ColorItem> getColorShadesRGB(string themeColorName)
		{
			var colorShades = ExcelLibInterop.ExcelLib.getColorShadesRGB(themeColorName);
			var retVal = new List<ColorItem>();
			// A null shade list adds no colors.
			if (colorShades != null)
			{
				foreach (var item in colorShades)
				{
					Color color = new Color();
					color.A = (byte)((item >> 24) & 0xFF);
					color.R = (byte)((item >> 16) & 0xFF);
					color.G = (byte)((item >> 8) & 0xFF);
					color.B = (byte)(item & 0xFF);
					retVal.Add(new ColorItem(color, null));
				}
			}
			
			return retVal;
		}

		IEnumerable<ColorItem> LoadMainPalette(IEnumerable<string> colorNames)
		{
			return colorNames
				   .Select(getColorShadesRGB)
				   .SelectMany(colorShades => colorShades);
		}

		public MiraLor.Controls.ThemeColorsViewModel ThemeColorsViewModel { get; private set; } = new MiraLor.Controls.ThemeColorsViewModel();
	}
}
