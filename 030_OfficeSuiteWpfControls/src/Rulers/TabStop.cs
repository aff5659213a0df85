/*
 * A change-notifying view model for one tab stop. It holds a twips position and offset, an
 * alignment, a leader, a cleared flag and a tag. The derived values are computed on each read:
 * user-unit text, automation id, alignment image and leader text. Each setter also raises
 * notifications for the derived values that depend on it, and only does so when the value actually
 * changes.
 */
using System.Diagnostics;
using System.Globalization;
using System.Windows.Media;

using QuareFen.Localization.Resources;
using QuareFen.Wpf.ResourceResolution;

using MiraLor;
using DpiAwareImageTools = QuareFen.Wpf.ResourceResolution.DpiAwareImageTools;

namespace OfficeSuite.Wpf.Controls.Rulers;

[DebuggerDisplay("{" + nameof(DebuggerDisplay) + "}")]
public class TabStop : ViewModelBase
{
	/// <summary>
	/// Twips are 1/1440 of an inch, so 720 is half an inch.
	/// </summary>
	private int _positionTw;
	private int _positionOffsetTw;
	private TabAlignment _alignment;
	protected TabLeader _tabLeader;
	private bool _cleared;
	private object _tag;

	public int PositionTw
	{
		get { return _positionTw; }
		set
		{
			if (_positionTw != value)
			{
				_positionTw = value;
				// TabUserPosition and AutomationId are both computed from the position, so they
				// are refreshed here as well.
				NotifyPropertyChanged("PositionTw");
				NotifyPropertyChanged("TabUserPosition");
				NotifyPropertyChanged("AutomationId");
			}
		}
	}

	public string TabUserPosition
	{
		get { return TabStop.TwipsToUserUnit(_positionTw, true); }
	}

	/// <summary>
	/// For example, a position of 720 gives "TabStop720Group".
	/// </summary>
	public string AutomationId => $"TabStop{PositionTw}Group";

	public int PositionOffsetTw
	{
		get { return _positionOffsetTw; }
		set
		{
			if (_positionOffsetTw != value)
			{
				_positionOffsetTw = value;
				NotifyPropertyChanged("PositionOffsetTw");
			}
		}
	}

	public TabAlignment Alignment
	{
		get { return _alignment; }
		set
		{
			if (_alignment != value)
			{
				_alignment = value;
				NotifyPropertyChanged("Alignment");
				NotifyPropertyChanged("TabAlignmentImage");
			}
		}
	}

	public ImageSource TabAlignmentImage
	{
		get
		{
			// Every read loads a new image. An alignment without a case returns null.
			ImageSource source = null;
			switch (_alignment)
			{
				case TabAlignment.Left:
					source = DpiAwareImageTools.LoadImage("TabAlignmentLeft", "png");
					break;

				case TabAlignment.Right:
					source = DpiAwareImageTools.LoadImage("TabAlignmentRight", "png");
					break;

				case TabAlignment.Center:
					source = DpiAwareImageTools.LoadImage("TabAlignmentCenter", "png");
					break;

				case TabAlignment.Decimal:
					source = DpiAwareImageTools.LoadImage("TabAlignmentDecimal", "png");
					break;

				case TabAlignment.Bar:
					source = DpiAwareImageTools.LoadImage("TabAlignmentBar", "png");
					break;
			}

			return source;
		}
	}

	public TabLeader TabLeader
	{
		get { return _tabLeader; }
		set
		{
			if (_tabLeader != value)
			{
				_tabLeader = value;
				NotifyPropertyChanged("TabLeader");
				NotifyPropertyChanged("TabLeaderText");
			}
		}
	}

	public string TabLeaderText
	{
		get
		{
			string leader;
			switch (_tabLeader)
			{
				case TabLeader.None:
					leader = string.Empty;
					break;

				case TabLeader.Dot:
					leader = InternationalStrings.TabsControl_LeaderDots;
					break;

				case TabLeader.Hyphen:
					leader = InternationalStrings.TabsControl_LeaderDashes;
					break;

				case TabLeader.Underscore:
					leader = InternationalStrings.TabsControl_LeaderUnderline;
					break;

				default:
					leader = string.Empty;
					break;
			}

			return leader;
		}
	}

	public bool Cleared
	{
		get { return _cleared; }
		set
		{
			if (_cleared != value)
			{
				_cleared = value;
				NotifyPropertyChanged("Cleared");
			}
		}
	}

	public object Tag
	{
		get { return _tag; }
		set
		{
			// Uses reference comparison, so an equal but separate object still raises a change
			// notification.
			if (_tag != value)
			{
				_tag = value;
				NotifyPropertyChanged("Tag");
			}
		}
	}

	/// <summary>
	/// A fresh converter on each call with a twips value type. AppendUnitName controls whether the
	/// unit name follows the number, formatted with the current UI culture.
	/// </summary>
	public static string TwipsToUserUnit(int twips, bool appendUnit)
	{
		UnitConverter olu = new UnitConverter();

		olu.ValueType = UnitType.Twips;
		olu.AppendUnitName = appendUnit;

		// The converter returns an object, and ToString gives the formatted text.
		return olu.Convert(twips, typeof(string), null, CultureInfo.CurrentUICulture).ToString();
	}

	/// <summary>
	/// Shows the alignment and the position in user units, for example "Left @" followed by the
	/// converted value.
	/// </summary>
	private string DebuggerDisplay => $"{Alignment} @{TabUserPosition}";
}
