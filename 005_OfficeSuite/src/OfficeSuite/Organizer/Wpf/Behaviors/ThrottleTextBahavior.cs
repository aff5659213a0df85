/*
 * Runs a command once the attached text box has stopped changing for DueTime milliseconds.
 * Attaching turns TextChanged into an observable, throttles it, moves the results back to the
 * attaching thread's synchronization context and executes ThrottleCommand with a null parameter.
 * Detaching disposes the subscription.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    public class ThrottleTextBahavior : Behavior<TextBox>
    {
        #region Properties
        public static readonly DependencyProperty ThrottleCommandProperty =
        DependencyProperty.Register("ThrottleCommand", typeof(ICommand), typeof(ThrottleTextBahavior));

        public static readonly DependencyProperty DueTimeProperty =
         DependencyProperty.Register("DueTime", typeof(int), typeof(ThrottleTextBahavior),
         new PropertyMetadata(DefaultDueTime));

        /// <summary>
        /// Quiet period in milliseconds, used when DueTime is not set.
        /// </summary>
        private const int DefaultDueTime = 1000;
        public int DueTime
        {
            get => (int)GetValue(DueTimeProperty);
            set => SetValue(DueTimeProperty, value);
        }

        public ICommand ThrottleCommand
        {
            get => (ICommand)GetValue(ThrottleCommandProperty);
            set => SetValue(ThrottleCommandProperty, value);
        }      
        #endregion
        CompositeDisposable composeDisposible = new CompositeDisposable();
        protected override void OnAttached()
        {            
            // DueTime is read only once here, so later changes do not affect the throttle. With
            // 1000 ms, typing three characters 200 ms apart fires the command once, 1000 ms after
            // the last character.
            composeDisposible.Add(Observable.FromEventPattern<TextChangedEventHandler, TextChangedEventArgs>(
                 h => AssociatedObject.TextChanged += h,
                 h => AssociatedObject.TextChanged -= h)
                 .Throttle(TimeSpan.FromMilliseconds(DueTime))
                 .ObserveOn(SynchronizationContext.Current)               
                 .Subscribe(evnt => {
                     // CanExecute is checked every time, so a disabled command lets that quiet
                     // period pass without running.
                     if (ThrottleCommand != null && ThrottleCommand.CanExecute(null))
                     {
                         ThrottleCommand.Execute(null);
                     }
                 }));
     
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            composeDisposible.Dispose();
            base.OnDetaching();
        }
    }
}
