/*
 * Reads theme color sets from an XML file into ColorSet objects, turns a set into a serializable
 * name plus integer colors, and picks item styles for a list of groups and sets. The reader walks
 * the XML once, forward. Each ThemeSet element starts a new set, which later SetColors and
 * ThemeColor elements fill, so those elements must follow their ThemeSet. Each color's slot index
 * comes from where its name sits in one shared list. ThemeColorUpdater links a color to the editor
 * that rebuilds the whole set when it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using QuareFen.Localization.Resources;

namespace MiraLor
{
	[Serializable]
	public class ThemeColorSetSettings
	{
		public string ThemeSetName;
		public int[] Colors;

		public ThemeColorSetSettings()
		{
			ThemeSetName = string.Empty;
			Colors = Array.Empty<int>();
		}

		public ThemeColorSetSettings(ColorSetBase set)
		{
			ThemeSetName = set.ThemeSetName;
			// Colors keeps the source order, one int per color, each made by
			// ColorConverterHelper.ColorToInt.
			Colors = new int[set.Colors.Count()];
			for (int i = 0; i < set.Colors.Count(); i++)
			{
				Colors[i] = ColorConverterHelper.ColorToInt(set.Colors[i]);
			}
		}
	}

	public class ThemeColorSetsReader
	{
		#region consts

		const string TagThemeSets = "ThemeSets";
		const string TagThemeSet = "ThemeSet";
		const string TagThemeSetName = "Name";
		const string TagSetColors = "SetColors";
		const string TagThemeColor = "ThemeColor";
		const string TagTheme = "theme";

		/// <summary>
		/// Defines the slot order of a set's colors: a ThemeColor named Accent1 lands at index 4
		/// and Hyperlink at 10, while names not in the list are ignored.
		/// </summary>
		private static List<string> tagThemeColorNamesList = new List<string>() { "Dark1", "Light1", "Dark2", "Light2", "Accent1", "Accent2", "Accent3", "Accent4", "Accent5", "Accent6", "Hyperlink", "FollowHyperlink" };



		#endregion

		public static IEnumerable<ColorSet> LoadColorSetXML(string filename, string lang)
		{
			List<ColorSet> returnValue = new List<ColorSet>();
			try
			{
				ColorSet cset = null;
				XmlReaderSettings settings = new XmlReaderSettings();
				using (System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
				{
					using (XmlReader reader = XmlReader.Create(fs, settings))
					{
						bool skipRead = false;
						// ReadElementContentAsString leaves the reader on the node after the
						// element's end, so the next pass skips Read once to avoid losing that
						// node.
						while (skipRead || reader.Read())
						{
							skipRead = false;
							if (reader.IsStartElement())
							{
								if (reader.Name == TagThemeSets)
								{
									// A ThemeSets start discards any sets gathered so far.
									returnValue.Clear();
								}
								else if (reader.Name == TagThemeSet)
								{
									cset = new ColorSet(MiraLor.Controls.SideBars.ThemesSideBar.SetType.BuildIn);
									returnValue.Add(cset);
									string val = reader.GetAttribute(TagThemeSetName);
									if (!string.IsNullOrEmpty(val))
									{
										val = val.RemoveWhitespace();
										cset.ThemeSetName = val;

										val = Descriptors.ThemeColorSetNameDescriptor.GetDescription(val);
										cset.LocalizationName = val;
									} 
								}
								else if (reader.Name == TagSetColors)
								{
									// Resets the set to twelve transparent slots, one per name in
									// the list, so colors missing from the XML stay transparent.
									cset.Colors.Clear();
									for (int i = 0; i < tagThemeColorNamesList.Count(); i++)
									{
										cset.Colors.Add(Colors.Transparent);
									}
								}
								else if (reader.Name == TagThemeColor)
								{
									String val = reader.GetAttribute(TagTheme);
									FillListColors(reader.ReadElementContentAsString(), cset, val);
									skipRead = true;
								}
							}
						}
					}
				}
			}
			catch (XmlException ex)
			{
				// On malformed XML the message goes to GaldeTix.Show, and the sets parsed before
				// the error are still returned.
				GaldeTix.Show(ex.Message);
			}
			catch (System.IO.FileNotFoundException)
			{
				// A missing file yields an empty list; other exceptions propagate to the caller.
				returnValue.Clear();
			}
			return returnValue;
		}

		private static void FillListColors(string colors, ColorSet themeset, String colorName)
		{
			colors = colors.Trim();
			colors = colors.RemoveWhitespace();
			// A null or unknown theme attribute gives -1, and the color is dropped.
			int idx = tagThemeColorNamesList.IndexOf(colorName);
			if (idx >= 0)
			{
				themeset.Colors[idx] = ColorConverterHelper.MediaColorFromWebName(colors);
			}
		}
	}

	public class ThemeColorSetStyleSelector : System.Windows.Controls.StyleSelector
	{

		public System.Windows.Style HeaderItemStyle { get; set; }
		public System.Windows.Style ListItemStyle { get; set; }

		public override System.Windows.Style
				SelectStyle(object item, System.Windows.DependencyObject container)
		{
			if (item is MiraLor.ThemeGroupSet)
			{
				// Groups get the header style and all other items the list style; an unset style
				// returns null.
				return HeaderItemStyle != null ? HeaderItemStyle : null; 
			}
			else
			{
				return ListItemStyle != null ? ListItemStyle : null;
			}
		}
	}
	public class ThemeColorUpdater : ThemeColor
	{
		public ThemeColorUpdater(ThemeColorsetEditor themeColorEditor)
		{
			ThemeColorEditor = themeColorEditor;
		}

		public ThemeColorsetEditor ThemeColorEditor { get; set; }
	}

}
