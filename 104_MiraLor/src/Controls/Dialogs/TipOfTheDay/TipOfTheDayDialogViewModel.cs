using System.Windows.Input;
using MiraLor.DialogServices.Parameters;
using OfficeSuite.Localization;
using Prism.Commands;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.TipOfTheDay
{
    /// <summary>
    /// The tip-of-the-day dialog: shows the tip it is opened on, its title and text read through
    /// the active localizer from the tip's resource keys.
    /// </summary>
    public class TipOfTheDayDialogViewModel : DialogAware
    {
        private TipOfTheDayViewModel tipOfTheDay;
        private int trialPeriod;

        public TipOfTheDayDialogViewModel()
        {
            CloseCommand = new DelegateCommand(() => RaiseRequestClose());
        }

        public TipOfTheDayViewModel TipOfTheDay
        {
            get => tipOfTheDay;
            private set
            {
                SetProperty(ref tipOfTheDay, value);
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(Text));
            }
        }

        public string Title => TipOfTheDay?.TitleKey.Localize();

        public string Text => TipOfTheDay?.TextKey.Localize();

        public int TrialPeriod
        {
            get => trialPeriod;
            private set => SetProperty(ref trialPeriod, value);
        }

        public ICommand CloseCommand { get; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is TipOfTheDayDialogParameters tip)
            {
                TipOfTheDay = tip.TipOfTheDay;
                TrialPeriod = tip.TrialPeriod;
            }
        }
    }
}
