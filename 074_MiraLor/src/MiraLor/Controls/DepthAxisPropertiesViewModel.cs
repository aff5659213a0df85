/*
 * Backs the properties panel for a chart depth axis: it supplies depth gridline labels and exposes
 * label and tick-mark skip intervals, which it reads and writes through _model.chartEditor().
 * Label and tick-mark skipping are reported as supported, and label offset as unsupported.
 */
using System.Windows;
using DocumentLibrary;
using OfficeSuite.Localization.Resources;

namespace MiraLor.Controls
{
    public class DepthAxisPropertiesViewModel : BaseAxisPropertiesViewModel, ILabelProperties
    {
        public DepthAxisPropertiesViewModel(ChartPropertiesViewModel model, ChartElementInformation info)
            : base(model, info)
        {
        }

        public override string MajorGridlinesLabel => OfficeStrings.miChartGridlinesDepthMajor;

        public override string MinorGridlinesLabel => OfficeStrings.miChartGridlinesDepthMinor;

        /// <summary>
        /// A plain auto-property that is not linked to the editor and raises no change
        /// notification.
        /// </summary>
        public int LabelOffset { get; set; }

        #region ILabelProperties implementation
        /// <summary>
        /// Only whole numbers of 1 or more are written, so "0", "-3" and "x" are rejected. The
        /// notification is raised either way, so after a rejected entry the bound control reloads
        /// the editor's current value.
        /// </summary>
        public string LabelSkip
        {
            get { return _model.chartEditor()?.getAxisLabelSkip() + ""; }
            set
            {
                uint labelSkip;
                if (uint.TryParse(value, out labelSkip) && labelSkip >= 1u)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate { _model.chartEditor()?.setAxisLabelSkip(labelSkip); }, true);
                }
                RaisePropertyChanged("LabelSkip");
            }
        }

        /// <summary>
        /// Uses the same validation as LabelSkip: values below 1 or unparsable text are not
        /// written, and the field is refreshed from the editor regardless.
        /// </summary>
        public string TickMarkSkip
        {
            get { return _model.chartEditor()?.getAxisTickMarkSkip() + ""; }
            set
            {
                uint tickMarkSkip;
                if (uint.TryParse(value, out tickMarkSkip) && tickMarkSkip >= 1u)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate { _model.chartEditor()?.setAxisTickMarkSkip(tickMarkSkip); }, true);
                }
                RaisePropertyChanged("TickMarkSkip");
            }
        }

        public override bool IsLabelSkipSupported => true;

        public override bool IsTickMarkSkipSupported => true;

        public override bool IsLabelOffsetSupported => false;
        #endregion
    }
}
