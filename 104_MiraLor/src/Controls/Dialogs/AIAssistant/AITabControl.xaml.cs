/*
 * Provides the shared behaviour of the AI assistant tabs: Start, Cancel, Copy and Discard commands
 * whose availability depends on the view model's token range and on whether an operation is
 * running. Subclasses supply the operation through CreateOperationViewModel and may adjust the UI
 * in OnSuccess or OnCancel. The view model comes from DataContext, so it must be an
 * AIAssistantViewModel before any command is queried.
 */
using OfficeSuite.AIAssistant;
using MiraLor.DialogServices;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen.AnalyticsClient;
using MiraLor.Behaviors;
using MiraLor.Cloud;
using QuareFen.Logging;
using QuareFen.Wpf.Utils;
using ClipboardSafe = PDF.Controls.ClipboardSafe;

namespace MiraLor.Controls.Dialogs.AIAssistant;

public partial class AITabControl : UserControl
{
    public static readonly DependencyProperty ImportButtonProperty =
        DependencyProperty.Register("ImportButton", typeof(Button), typeof(AITabControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public Button ImportButton
    {
        get => (Button)GetValue(ImportButtonProperty);
        set => SetValue(ImportButtonProperty, value);
    }

    public string DefaultInputText { get; set; }

    public string StartButtonText { get; set; }

    public string CopyButtonTooltipTitle { get; set; }
    public string CopyButtonTooltipDescription { get; set; }

    public string DiscardButtonTooltipTitle { get; set; }
    public string DiscardButtonTooltipDescription { get; set; }

    protected AIAssistantViewModel VM => DataContext as AIAssistantViewModel;

    /// <summary>
    /// True whenever the view model has no CurrentTask, which RunOperation sets for the length of a
    /// run.
    /// </summary>
    private bool IsIdle => VM.CurrentTask == null;

    public AITabControl()
    {
        InitializeComponent();

        // Start is allowed only with 1 to 1500 input tokens and no run in flight, and Cancel only
        // while a run is in flight.
        StartCommand = new DelegateCommand(
            async _ => await Start(),
            _ => VM.HasEnoughTokens && IsIdle);

        CancelCommand = new DelegateCommand(
            _ => Cancel(),
            _ => !IsIdle);

        // Copy and Discard need output text and are blocked during a run, while streaming is still
        // changing that text.
        CopyTextCommand = new DelegateCommand(
            _ => CopyText(),
            _ => HasText && IsIdle);

        DiscardTextCommand = new DelegateCommand(
            _ => DiscardText(),
            _ => HasText && IsIdle);
    }

    public async Task Start()
    {
        // The UI switches to its busy state before the run; RunOperation then calls OnSuccess on
        // success, or OnEnd on failure or cancellation, to restore it.
        OnStart();

        await VM.RunOperation(
            CreateOperationViewModel(),
            OnSuccess,
            OnEnd);
    }

    public void Cancel()
    {
        Log.WriteDebug(nameof(AITabControl), $"AI Work has been cancelled.");
        VM.CancelCurrentOperation();
        // Resets the UI at once instead of waiting for the run to finish.
        OnCancel();
    }

    protected virtual OperationViewModel CreateOperationViewModel()
    {
        // The base version throws, so every concrete tab has to override it.
        throw new NotImplementedException("Please implement this method in your class");
    }

    protected virtual void OnCancel() => OnSuccess();

    protected void OnStart()
    {
        xCancelPanel.Visibility = Visibility.Visible;
        xStartButton.IsEnabled = false;
    }

    protected void OnEnd()
    {
        xCancelPanel.Visibility = Visibility.Hidden;
        xStartButton.IsEnabled = true;
    }

    protected virtual void OnSuccess()
    {
        OnEnd();

        ImportButton?.Focus();
        // Clearing IsDefault stops the Enter key from activating the start button once a result
        // exists.
        xStartButton.IsDefault = false;
    }

    public ICommand StartCommand { get; }
    public ICommand CancelCommand { get; }
    public ICommand CopyTextCommand { get; }
    public ICommand DiscardTextCommand { get; }

    public void CopyText() => ClipboardSafe.SetText(xOutputTextBox.Text);
    public void DiscardText() => xOutputTextBox.UndoableClear();

    public bool HasText => !string.IsNullOrEmpty(xOutputTextBox.Text);
}
