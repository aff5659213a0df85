/*
 * Lookless control offering two commands, one to take the survey and one to be reminded later, as
 * dependency properties. A template's buttons can bind to whatever commands are supplied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls
{
    public class SurveyDuringUsageControl : Control
    {
        public ICommand TakeSurveyCommand
        {
            get { return (ICommand)GetValue(TakeSurveyCommandProperty); }
            set { SetValue(TakeSurveyCommandProperty, value); }
        }

        public ICommand RemindMeLaterCommand
        {
            get { return (ICommand)GetValue(RemindMeLaterCommandProperty); }
            set { SetValue(RemindMeLaterCommandProperty, value); }
        }

        /// <summary>
        /// Both commands default to null, so bound buttons have no command until one is set.
        /// </summary>
        public static readonly DependencyProperty TakeSurveyCommandProperty =
            DependencyProperty.Register("TakeSurveyCommand", typeof(ICommand), typeof(SurveyDuringUsageControl), new PropertyMetadata(null));

        public static readonly DependencyProperty RemindMeLaterCommandProperty =
            DependencyProperty.Register("RemindMeLaterCommand", typeof(ICommand), typeof(SurveyDuringUsageControl), new PropertyMetadata(null));
    }
}
