/*
 * A bindable view-model for one tab stop, holding its position in twips, position offset,
 * alignment, leader, a cleared flag and an opaque tag. Each setter changes its field and raises
 * notifications only when the new value differs from the old one. Setters also notify the
 * read-only display properties that depend on the field. Those display properties (position text,
 * alignment image, localized leader text) are recomputed from the backing fields on every read
 * rather than cached.
 */
using quarefen.wordbe;
using MiraLor;
using OfficeSuite.Localization;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media;

namespace WordApp.Dialogs
{
    public class TabStop : ViewModelBase
    {
        private int _positionTw = default(int);
        public int PositionTw
        {
            get { return _positionTw; }
            set
            {
                if (_positionTw != value)
                {
                    _positionTw = value;
                    NotifyPropertyChanged("PositionTw");
                    // TabUserPosition has no setter or field of its own, so bound views only
                    // refresh it because this extra notification is raised.
                    NotifyPropertyChanged("TabUserPosition");
                }
            }
        }

        public string TabUserPosition
        {
            // Appends the unit name, so twips are shown in the user's unit with its label in the
            // current UI culture.
            get { return TabStop.TwipsToUserUnit(_positionTw, true); }
        }

        /// <summary>
        /// Only the position field feeds TabUserPosition, so changing this offset does not alter
        /// the displayed position text.
        /// </summary>
        private int _positionOffsetTw = 0;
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

        private TabElementAlignment _alignment = default(TabElementAlignment);
        public TabElementAlignment Alignment
        {
            get { return _alignment; }
            set 
            { 
                if(_alignment != value)
                {
                    _alignment = value;
                    NotifyPropertyChanged("Alignment");
                    // The image depends only on the alignment, so it has to be re-raised here for
                    // views to reload it.
                    NotifyPropertyChanged("TabAlignmentImage");
                }
            }
        }

        /// <summary>
        /// Loads a fresh image on each read. It returns null for any alignment outside the five
        /// handled cases.
        /// </summary>
        public ImageSource TabAlignmentImage
        {
            get
            {
                ImageSource image = null;

                switch (_alignment)
                {
                    case TabElementAlignment.JC_LEFT:
                        {
                            image = DpiAwareImageTools.LoadImage("TabAlignmentLeft", "png");
                        }
                        break;
                    case TabElementAlignment.JC_RIGHT:
                        {
                            image = DpiAwareImageTools.LoadImage("TabAlignmentRight", "png");
                        }
                        break;
                    case TabElementAlignment.JC_CENTER:
                        {
                            image = DpiAwareImageTools.LoadImage("TabAlignmentCenter", "png");
                        }
                        break;
                    case TabElementAlignment.JC_DECIMAL:
                        {
                            image = DpiAwareImageTools.LoadImage("TabAlignmentDecimal", "png");
                        }
                        break;
                    case TabElementAlignment.JC_BAR:
                        {
                            image = DpiAwareImageTools.LoadImage("TabAlignmentBar", "png");
                        }
                        break;
                    default:
                        break;
                }

                return image;
            }
        }

        private TabElementLeader _tabLeader = default(TabElementLeader);
        public TabElementLeader TabLeader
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
                string tabLeader = string.Empty;

                switch (_tabLeader)
                {
                    case TabElementLeader.DOT:
                        {
                            // These strings are resource keys, not display text; they are turned
                            // into text by the localization call below.
                            tabLeader = "TabsControl_LeaderDots";
                        }
                        break;
                    case TabElementLeader.HYPHEN:
                        {
                            tabLeader = "TabsControl_LeaderDashes";
                        }
                        break;
                    case TabElementLeader.UNDERSCORE:
                        {
                            tabLeader = "TabsControl_LeaderUnderline";
                        }
                        break;
                    // NONE keeps the empty string, so an unlisted leader or no leader yields empty
                    // text.
                    case TabElementLeader.NONE:
                        {

                        }
                        break;
                    default:
                        break;
                }

                // Empty keys skip the localizer, which keeps the no-leader result exactly empty.
                if (!string.IsNullOrEmpty(tabLeader))
                    tabLeader = LocalizersRegistry.Localize(tabLeader);

                return tabLeader;
            }
        }

        private bool _cleared;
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

        private object _tag;
        public object Tag
        {
            get { return _tag; }
            set
            {
                // On object, != compares references, so assigning an equal but distinct instance
                // still replaces the tag and notifies.
                if(_tag != value)
                {
                    _tag = value;
                    NotifyPropertyChanged("Tag");
                }
            }
        }

        /// <summary>
        /// Static helper that formats a twips value as text in the user's unit. When appendUnit is
        /// true, the unit name is added to the text.
        /// </summary>
        public static string TwipsToUserUnit(int twips, bool appendUnit)
        {
            // A new converter is built on each call and told that its input is in twips.
            UnitConverter unitConverter = new UnitConverter()
            {
                ValueType = MiraLor.UnitType.Twips,
                AppendUnitName = appendUnit,
            };

            // Asks for a string target with no converter parameter and formats with the current UI
            // culture rather than the current culture.
            return unitConverter.Convert(twips, typeof(string), null, CultureInfo.CurrentUICulture).ToString();
        }
    }
}
