/*
 * Turns a burst of typing in a TextBox into a single command call. OnAttached builds an Rx
 * pipeline from TextChanged that waits until no change has arrived for DueTime milliseconds. It
 * then switches to the dispatcher and executes ThrottleCommand with a null parameter if the
 * command can execute. The subscription lives in a CompositeDisposable that OnDetaching disposes.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Reactive.Disposables;
using System.Reactive;

namespace GalreRex.Mail.Wpf.Behaviors
{
    public class ThrottleTextBahavior : Behavior<TextBox>
    {
        /// <summary>
        /// In milliseconds.
        /// </summary>
        private const int DefaultDueTime = 1000;
        public static readonly DependencyProperty ThrottleCommandProperty = DependencyProperty.Register("ThrottleCommand", typeof(ICommand), typeof(ThrottleTextBahavior));

        public static readonly DependencyProperty DueTimeProperty = DependencyProperty.Register("DueTime", typeof(int), typeof(ThrottleTextBahavior), new PropertyMetadata(DefaultDueTime));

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

        private CompositeDisposable composeDisposible = new CompositeDisposable();

        protected override void OnAttached()
        {
            composeDisposible.Add(Observable
                .FromEventPattern<TextChangedEventHandler, TextChangedEventArgs>(h => AssociatedObject.TextChanged += h, h => AssociatedObject.TextChanged -= h)
                .Throttle(TimeSpan.FromMilliseconds(DueTime))
                .ObserveOnDispatcher()
                .Subscribe(evnt =>
                {
                    if (ThrottleCommand != null)
                    {
                        if (ThrottleCommand.CanExecute(null))
                        {
                            ThrottleCommand.Execute(null);
                        }
                    }
                }));

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            // Disposing ends the subscription, which removes the handler from TextChanged.
            composeDisposible.Dispose();
            base.OnDetaching();
        }

    }
}
