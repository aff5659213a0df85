/*
 * Extends Callout with a title, body text, an id and a help link, plus two Prism commands created
 * in the constructor. CloseCommand calls Close, which raises Closed and then sets IsClosed so
 * later calls do nothing. LearnMoreCommand hands its string argument to Process.Start, is enabled
 * only for a non-empty argument, and logs any failure before rethrowing it. The parameterless
 * constructor resolves the logger through the service locator.
 */
using GalreRex.Framework.Wpf.Controls.Popups;
using Prism.Commands;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace GalreRex.Framework.Wpf.Controls.Callouts
{
    public class InfoCallout : Callout
    {
        private readonly ILogger logger;

        public static readonly DependencyProperty TitleProperty;

        public static readonly DependencyProperty TextProperty;

        public static readonly DependencyProperty PopupIdProperty;

        public static readonly DependencyProperty HelpUrlProperty;

        static InfoCallout()
        {
            TitleProperty = DependencyProperty.Register("Title",
                typeof(string), typeof(InfoCallout), new PropertyMetadata(null));

            TextProperty = DependencyProperty.Register("Text",
                typeof(string), typeof(InfoCallout), new PropertyMetadata(null));

            PopupIdProperty = DependencyProperty.Register("PopupId",
                typeof(string), typeof(InfoCallout), new PropertyMetadata(null));

            HelpUrlProperty = DependencyProperty.Register("HelpUrl",
                typeof(string), typeof(InfoCallout), new PropertyMetadata(null));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(InfoCallout), new FrameworkPropertyMetadata(typeof(InfoCallout)));
        }

        public InfoCallout(ILogger logger)
        {
            this.LearnMoreCommand = new DelegateCommand<string>(OnLearnMoreCommandExecuted, OnLearnMoreCommandCanExecute);
            this.CloseCommand = new DelegateCommand(Close);
            this.logger = logger;
        }

        /// <summary>
        /// Used for default construction, for example from XAML; the ServiceLocator must already
        /// have a provider, or resolving ILogger fails here.
        /// </summary>
        public InfoCallout() : this(CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogger>()) { }

        public bool IsClosed { get; private set; }

        public event EventHandler<EventArgs> Closed;

        public DelegateCommand CloseCommand { get; set; }

        public DelegateCommand<string> LearnMoreCommand { get; set; }

        protected virtual void OnClose()
        {
            this.Closed?.Invoke(this, new EventArgs());
        }

        public void Close()
        {
            // IsClosed becomes true only after the Closed handlers return, so a handler that calls
            // Close again still sees false and raises Closed a second time.
            if (!this.IsClosed)
            {
                this.OnClose();
                this.IsClosed = true;
            }
        }

        protected void OnLearnMoreCommandExecuted(string helpUrl)
        {
            try
            {
                // The argument is the command parameter, not necessarily HelpUrl; any exception is
                // logged and then rethrown to whoever executed the command.
                Process.Start(helpUrl);
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
                throw;
            }
        }

        private bool OnLearnMoreCommandCanExecute(string arg)
        {
            // A null or empty argument disables the learn-more command.
            return !string.IsNullOrEmpty(arg);
        }

        public string Title
        {
            get { return ((string)(this.GetValue(TitleProperty))); }
            set { this.SetValue(TitleProperty, value); }
        }

        public string Text
        {
            get { return ((string)(this.GetValue(TextProperty))); }
            set { this.SetValue(TextProperty, value); }
        }

        public string PopupId
        {
            get { return ((string)(this.GetValue(PopupIdProperty))); }
            set { this.SetValue(PopupIdProperty, value); }
        }

        public string HelpUrl
        {
            get { return ((string)(this.GetValue(HelpUrlProperty))); }
            set { this.SetValue(HelpUrlProperty, value); }
        }
    }
}
