namespace MiraLor.Controls.Dialogs.Login;

using System.Windows;
using System.Windows.Markup;
using QuareFen.Framework.Wpf.DialogService;

public class LogInAgainDialog : MiraLor.TileWindow, IDialogWindow, IComponentConnector
{
    private bool _contentLoaded;

    public LogInAgainDialog()
    {
        InitializeComponent();
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.0.0")]
    public void InitializeComponent()
    {
        if (_contentLoaded)
        {
            return;
        }
        _contentLoaded = true;
        System.Uri resourceLocater = new System.Uri("/OfficeSuite;component/loginagaindialog.xaml", System.UriKind.Relative);

        System.Windows.Application.LoadComponent(this, resourceLocater);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.0.0")]
    internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
    {
        return System.Delegate.CreateDelegate(delegateType, this, handler);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        _contentLoaded = true;
    }
    event System.Windows.RoutedEventHandler IDialogWindow.Loaded
    {
        add
        {
            base.Loaded += value;
        }
        remove
        {
            base.Loaded -= value;
        }
    }
    event System.EventHandler IDialogWindow.Closed
    {
        add
        {
            this.Closed += value;
        }
        remove
        {
            this.Closed -= value;
        }
    }
    event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
    {
        add
        {
            base.Closing += value;
        }
        remove
        {
            base.Closing -= value;
        }
    }
    object IDialogWindow.Content
    {
        get
        {
            return base.Content;
        }
        set
        {
            base.Content = value;
        }
    }
    Window IDialogWindow.Owner
    {
        get
        {
            return base.Owner;
        }
        set
        {
            base.Owner = value;
        }
    }
    object IDialogWindow.DataContext
    {
        get
        {
            return base.DataContext;
        }
        set
        {
            base.DataContext = value;
        }
    }
    Style IDialogWindow.Style
    {
        get
        {
            return base.Style;
        }
        set
        {
            base.Style = value;
        }
    }
    void IDialogWindow.Close()
    {
        base.Close();
    }
    void IDialogWindow.Show()
    {
        base.Show();
    }
    bool? IDialogWindow.ShowDialog()
    {
        return base.ShowDialog();
    }
}
