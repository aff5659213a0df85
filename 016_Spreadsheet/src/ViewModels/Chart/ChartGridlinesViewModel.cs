/*
 * Combines the gridline state of a chart's horizontal and vertical axis view models into one
 * toggle and one remove-all command. Both axis view models are assigned from outside. Each setter
 * unsubscribes from the old axis, subscribes to the new axis's PropertyChanged and re-raises
 * HasAnyGridlines and SupportGridlines, so the combined values follow later axis changes.
 * HasAnyGridlines reads true when either axis shows major or minor gridlines. Setting it to true
 * turns on major gridlines for the vertical axis only, and setting it to false turns off all four
 * kinds.
 */
using System.ComponentModel;
using System.Windows.Input;
using DocumentLibrary;
using MiraLor;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartGridlinesViewModel : ChartBaseViewModel
    {
        private ChartAxisViewModel _chartHorizontalAxisViewModel;
        private ChartAxisViewModel _chartVerticalAxisViewModel;

        public ChartGridlinesViewModel(IChartEditor chartEditor, bool isExpanded = false)
            : base(chartEditor, isExpanded)
        {
        }

        public ICommand RemoveAllGridlinesCommand
        {
            get
            {
                // Each get builds a new command object; whether it can run comes from the base
                // CommonCanExecute.
                return new DelegateCommand(arg => RemoveAllGridlines(), arg=> CommonCanExecute());
            }
        }

        private void RemoveAllGridlines()
        {
            // Does nothing when no gridlines are shown. Otherwise each axis's own remove command
            // does the work, and a missing axis or command is skipped.
            if (HasAnyGridlines)
            {
                HorizontalAxisViewModel?.RemoveAllGridlinesCommand?.Execute(this);
                VerticalAxisViewModel?.RemoveAllGridlinesCommand?.Execute(this);
                RaisePropertyChanged("HasAnyGridlines");
            }
        }

        public bool SupportGridlines
        {
            get
            {
                // True when either axis supports gridlines; false when both axes are null.
                return (HorizontalAxisViewModel?.SupportGridlines == true || VerticalAxisViewModel?.SupportGridlines == true);


            }
        }

        public bool HasAnyGridlines
        {
            get
            {
                return (HorizontalAxisViewModel?.HasMinorGridLines == true
                    || HorizontalAxisViewModel?.HasMajorGridLines == true
                    || VerticalAxisViewModel?.HasMinorGridLines == true
                    || VerticalAxisViewModel?.HasMajorGridLines == true);
            }

            set
            {
                bool changed = false;
                // Turning gridlines on adds major gridlines to the vertical axis only. With no
                // vertical axis nothing changes and no notification is raised.
                if (value && !HasAnyGridlines)
                {
                    if (_chartVerticalAxisViewModel != null)
                    {
                        _chartVerticalAxisViewModel.HasMajorGridLines = true;
                        changed = true;
                    }
                }
                else if (!value && HasAnyGridlines)
                {
                    // Turning gridlines off clears major and minor gridlines on each axis that is
                    // present.
                    if (_chartHorizontalAxisViewModel != null)
                    {
                        _chartHorizontalAxisViewModel.HasMinorGridLines = false;
                        _chartHorizontalAxisViewModel.HasMajorGridLines = false;
                        changed = true;
                    }
                    if (_chartVerticalAxisViewModel != null)
                    {
                        _chartVerticalAxisViewModel.HasMinorGridLines = false;
                        _chartVerticalAxisViewModel.HasMajorGridLines = false;
                        changed = true;
                    }
                }
                // Raised only if at least one axis was present to change.
                if (changed)
                    RaisePropertyChanged("HasAnyGridlines");

            }
        }

        public ChartAxisViewModel HorizontalAxisViewModel
        {
            get { return _chartHorizontalAxisViewModel; }
            set
            {
                if (value != _chartHorizontalAxisViewModel)
                {
                    // Detaching before the swap ensures the old axis's event no longer references
                    // this view model or triggers its notifications.
                    DetachFrom(_chartHorizontalAxisViewModel);
                    _chartHorizontalAxisViewModel = value;
                    AttachTo(_chartHorizontalAxisViewModel);
                    RaisePropertyChanged("HorizontalAxisViewModel");
                    RaisePropertyChanged("HasAnyGridlines");
                    RaisePropertyChanged("SupportGridlines");
                }
            }
        }

        public ChartAxisViewModel VerticalAxisViewModel
        {
            get { return _chartVerticalAxisViewModel; }
            set
            {
                if (value != _chartVerticalAxisViewModel)
                {
                    DetachFrom(_chartVerticalAxisViewModel);
                    _chartVerticalAxisViewModel = value;
                    AttachTo(_chartVerticalAxisViewModel);
                    RaisePropertyChanged("VerticalAxisViewModel");
                    RaisePropertyChanged("HasAnyGridlines");
                    RaisePropertyChanged("SupportGridlines");
                }
            }
        }

        private void AttachTo(ChartAxisViewModel chartAxisViewModel)
        {
            if (chartAxisViewModel != null)
                chartAxisViewModel.PropertyChanged += OnAxisViewModelPropertyChanges;
        }

        private void DetachFrom(ChartAxisViewModel chartAxisViewModel)
        {
            if (chartAxisViewModel != null)
                chartAxisViewModel.PropertyChanged -= OnAxisViewModelPropertyChanges;
        }

        /// <summary>
        /// A change to any property of either axis, whatever its name, re-raises HasAnyGridlines.
        /// </summary>
        private void OnAxisViewModelPropertyChanges(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("HasAnyGridlines");
        }
    }
}
