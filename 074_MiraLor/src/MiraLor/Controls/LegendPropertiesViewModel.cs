/*
 * Reads and edits a chart's legend through the parent view model's chart editor, logging each
 * change and applying it inside changeChart. Each getter tolerates a missing editor and falls back
 * to no legend, no overlay or a LegendPositionCount position.
 */
using DocumentLibrary;

namespace MiraLor.Controls
{
    /// <summary>
    /// Provide controls for Chart Legend Properties
    /// </summary>
    public class LegendPropertiesViewModel : ViewModelBase
    {
        // Private
        private ChartPropertiesViewModel _model;

        public LegendPropertiesViewModel( ChartPropertiesViewModel model)
        {
            _model = model;
        }

        // Public
        public LegendPosition LegendPos
        {
            get
            {
                return GetLegendPosition();
            }
            set
            {
                // Without an editor the current position reads as LegendPositionCount, so a real
                // position passes this check and reaches SetLegendPos, which then returns early.
                if (value != LegendPos)
                {
                    SetLegendPos(value);
                    NotifyPropertyChanged("LegendPos");
                }
            }
        }
        public bool HasChartLegend
        {
            get
            {
                return _model.chartEditor()?.hasLegend() ?? false;
            }
        }
        public bool CanLegendOverlap
        {
            get 
            { 
                // True when the editor reports no overlay; the setter writes the inverse, so
                // setting true turns overlay off.
                return !(_model.chartEditor()?.getLegendOverlay() ?? false);
            }
            set
           {
                if (value != CanLegendOverlap && _model.chartEditor() != null)
                {
                    ChartAnalytics.LogAction("EditLegend", _model.chartEditor().getChartType());
                    _model.changeChart(() => { _model.chartEditor().setLegendOverlay(!value); });
                    RaisePropertyChanged("CanLegendOverlap");
                }
            }
        }

        // Private
        private void SetLegendPos( LegendPosition pos)
        {
            if (_model.chartEditor() == null)
            {
                return;
            }
            ChartAnalytics.LogAction("EditLegend", _model.chartEditor().getChartType());
            // A chart without a legend gets one added at the chosen position instead of having its
            // position set.
            if (HasChartLegend == false)
            {
                _model.changeChart(() => { _model.chartEditor()?.addLegend(pos); });
                return;
            }
            _model.changeChart(() => { _model.chartEditor()?.setLegendPosition(pos); });
        }
        private LegendPosition GetLegendPosition()
        {
            return _model.chartEditor()?.getLegendPosition() ?? LegendPosition.LegendPositionCount;
        }
    }

}
