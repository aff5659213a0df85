using System;
using System.Diagnostics;
using System.Windows;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Controls.Popups;
using Prism.Commands;

namespace QuareFen.Wpf.Controls.Callouts;

/// <summary>
/// Template replaceable popup to inform user about specific feature.
/// </summary>
public class InfoCallout : Callout
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(InfoCallout), new PropertyMetadata(null));

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(InfoCallout), new PropertyMetadata(null));

    public static readonly DependencyProperty PopupIdProperty = DependencyProperty.Register(nameof(PopupId), typeof(string), typeof(InfoCallout), new PropertyMetadata(null));

    public static readonly DependencyProperty HelpUrlProperty = DependencyProperty.Register(nameof(HelpUrl), typeof(string), typeof(InfoCallout), new PropertyMetadata(null));

    private readonly ILogger logger;

    /// <summary>
    /// Makes WPF look up this control's default style by the InfoCallout type, so a theme style
    /// keyed on that type supplies its template.
    /// </summary>
    static InfoCallout()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(InfoCallout), new FrameworkPropertyMetadata(typeof(InfoCallout)));
    }

    public InfoCallout(ILogger logger)
    {
        // The can-execute check disables Learn more whenever the bound URL is null or empty.
        LearnMoreCommand = new DelegateCommand<string>(OnLearnMoreCommandExecuted, OnLearnMoreCommandCanExecute);
        GotItCommand = new DelegateCommand(GotIt);
        CloseCommand = new DelegateCommand(Close);
        NextCommand = new DelegateCommand(Next);
        this.logger = logger;
    }

    /// <summary>
    /// Used when the callout is built without arguments, as InfoCalloutPopup.CreateCallout does; it
    /// resolves the logger from the global service locator, which must be set up before any
    /// instance is created.
    /// </summary>
    public InfoCallout()
        : this(
            CommonServiceLocator.ServiceLocator.Current
                .GetInstance<ILogger>())
    {
    }

    public event EventHandler<InfoCalloutEventArgs> Closed;

    public event EventHandler<InfoCalloutEventArgs> LearnMoreClicked;

    public event EventHandler<InfoCalloutEventArgs> GotItClicked;

    public event EventHandler<InfoCalloutEventArgs> NextClicked;

    /// <summary>
    /// Set by the first Close and never reset, so each instance raises Closed at most once;
    /// InfoCalloutPopup reads it to decide whether to reopen.
    /// </summary>
    public bool IsClosed
    {
        get;
        private set;
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public string HelpUrl
    {
        get => (string)GetValue(HelpUrlProperty);
        set => SetValue(HelpUrlProperty, value);
    }

    /// <summary>
    /// Gets or sets a reference to the PopupId. Or null if the Callout doesn't have one.
    /// </summary>
    public string PopupId
    {
        get => (string)GetValue(PopupIdProperty);
        set => SetValue(PopupIdProperty, value);
    }

    public DelegateCommand CloseCommand
    {
        get;
        set;
    }

    public DelegateCommand<string> LearnMoreCommand
    {
        get;
        set;
    }

    public DelegateCommand GotItCommand
    {
        get;
        set;
    }

    public DelegateCommand NextCommand
    {
        get;
        set;
    }

    /// <summary>
    /// Repeated calls are ignored once IsClosed is true, so GotIt, Next and CloseCommand can all
    /// end in Close without raising Closed twice.
    /// </summary>
    public void Close()
    {
        if (IsClosed == false)
        {
            OnClose();
            IsClosed = true;
        }
    }

    protected virtual void OnClose()
    {
        Closed?.Invoke(this, new InfoCalloutEventArgs { FeatureId = PopupId });
    }

    /// <summary>
    /// LearnMoreClicked is raised before the shell launch, so listeners are told even when the
    /// launch fails; any exception is logged and then rethrown to the command's caller.
    /// </summary>
    protected void OnLearnMoreCommandExecuted(string helpUrl)
    {
        try
        {
            LearnMoreClicked?.Invoke(this, new InfoCalloutEventArgs { FeatureId = PopupId });

            Process.Start(new ProcessStartInfo
            {
                FileName = helpUrl,
                UseShellExecute = true,
            });
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
            throw;
        }
    }

    private bool OnLearnMoreCommandCanExecute(string arg)
    {
        return String.IsNullOrEmpty(arg) == false;
    }

    /// <summary>
    /// Raises GotItClicked first and Closed second, both carrying PopupId as FeatureId; Next below
    /// follows the same order with NextClicked.
    /// </summary>
    private void GotIt()
    {
        GotItClicked?.Invoke(this, new InfoCalloutEventArgs { FeatureId = PopupId });
        Close();
    }
    private void Next()
    {
        NextClicked?.Invoke(this, new InfoCalloutEventArgs { FeatureId = PopupId });
        Close();
    }
}
