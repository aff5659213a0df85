/*
 * Holds zoom settings for a view: allowed steps and bounds as factors, where 1.0 means 100
 * percent, and the current level as a percent. Setting ZoomLevel clamps it to the bounds. ZoomIn
 * and ZoomOut move to the next larger or smaller entry in ZoomSteps.
 */
using QuareFen;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels.Base
{
    public class ZoomViewModelBase : BindableBase
    {
        /// <summary>
        /// Expected in ascending order; ZoomIn and ZoomOut scan it from opposite ends and stop at
        /// the first match.
        /// </summary>
        private double[] zoomSteps;
        private double zoomMin;
        private double zoomMax;
        private double zoomLevel;
        private bool zoomEnabled;

        public double[] ZoomSteps
        {
            get
            {
                return this.zoomSteps;
            }

            set
            {
                if (this.zoomSteps != value)
                {
                    this.zoomSteps = value;
                    this.RaisePropertyChanged(nameof(this.ZoomSteps));
                }
            }
        }

        public double ZoomMin
        {
            get
            {
                return this.zoomMin;
            }

            set
            {
                if (this.zoomMin != value)
                {
                    this.zoomMin = value;
                    this.RaisePropertyChanged(nameof(this.ZoomMin));
                }
            }
        }

        public double ZoomMax
        {
            get
            {
                return this.zoomMax;
            }

            set
            {
                if (this.zoomMax != value)
                {
                    this.zoomMax = value;
                    this.RaisePropertyChanged(nameof(this.ZoomMax));
                }
            }
        }

        public double ZoomLevel
        {
            get
            {
                return this.zoomLevel;
            }

            // The change test runs before clamping, so with ZoomMin 0.5 and ZoomMax 2, setting 250
            // stores 200 and still raises PropertyChanged even if 200 was already the level.
            set
            {
                if (!DoubleUtil.AreClose(this.zoomLevel, value))
                {
                    if (DoubleUtil.GreaterThanOrClose(value, this.ZoomMax * 100))
                    {
                        this.zoomLevel = this.ZoomMax * 100;
                    }
                    else if (DoubleUtil.LessThanOrClose(value, this.ZoomMin * 100))
                    {
                        this.zoomLevel = this.ZoomMin * 100;
                    }
                    else
                    {
                        this.zoomLevel = value;
                    }

                    this.RaisePropertyChanged(nameof(this.ZoomLevel));
                }
            }
        }

        public bool ZoomEnabled
        {
            get
            {
                return this.zoomEnabled;
            }

            set
            {
                if (this.zoomEnabled != value)
                {
                    this.zoomEnabled = value;
                    this.RaisePropertyChanged(nameof(this.ZoomEnabled));
                }
            }
        }

        /// <summary>
        /// Takes the first step above the current factor; with steps 0.5, 1, 1.5, 2 and a level of
        /// 100 it picks 1.5 and sets 150. At or above the last step nothing changes. ZoomSteps has
        /// to be set first.
        /// </summary>
        public void ZoomIn()
        {
            double zoomLevel = this.ZoomLevel / 100;

            foreach (double step in this.ZoomSteps)
            {
                if (step > zoomLevel)
                {
                    this.ZoomLevel = step * 100;
                    break;
                }
            }
        }

        /// <summary>
        /// Scans from the last step down for the first one below the current factor; with the same
        /// steps at 150 it picks 1 and sets 100, and at or below the first step nothing changes.
        /// </summary>
        public void ZoomOut()
        {
            double zoomLevel = this.ZoomLevel / 100;

            for (int i = this.ZoomSteps.Length - 1; i >= 0; i--)
            {
                double step = this.ZoomSteps[i];
                if (step < zoomLevel)
                {
                    this.ZoomLevel = step * 100;
                    break;
                }
            }
        }
    }
}
