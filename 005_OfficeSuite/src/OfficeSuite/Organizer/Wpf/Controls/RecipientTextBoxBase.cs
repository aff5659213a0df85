/*
 * Shows email recipients as inline boxes inside a rich text editor and keeps the bound
 * SelectedItems collection in step with them. Typed text becomes a box when a separator, Enter or
 * Tab is pressed, when focus leaves a text run, or when addresses are pasted or dropped; this goes
 * through ReplaceTextWithBoxAtPosition, AddItem and CreateContainer. UpdateSelectedItems then
 * rebuilds SelectedItems from the boxes in the paragraph. Changes made from outside flow the other
 * way, through the collection's change handler, which is detached during the rebuild so the two
 * directions do not feed each other. A deferer suppresses rebuilds while many boxes are inserted,
 * and most members need OnApplyTemplate to have run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Commands;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using RichTextBox = System.Windows.Controls.RichTextBox;
using TextBlock = System.Windows.Controls.TextBlock;

namespace OfficeSuite.Organizer.Wpf.Controls
{
  /// <summary>
  /// Each box's DataContext is a TViewModel, and the order of SelectedItems follows the order of
  /// the boxes in the paragraph.
  /// </summary>
  public abstract class RecipientTextBoxBase<TViewModel> : MailAddressesTextBox
      where TViewModel : RecipientViewModel
  {
    /// <summary>
    /// Assigning a new collection clears the boxes of the old one and creates boxes for the new
    /// one, through OnSelectedItemsChanged.
    /// </summary>
    public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
        "SelectedItems", typeof(ObservableCollection<TViewModel>), typeof(RecipientTextBoxBase<TViewModel>),
        new PropertyMetadata(OnSelectedItemsChanged));

    private readonly ILogger logger;
    /// <summary>
    /// Assigned only in OnApplyTemplate, so handlers and methods that use it need the template to
    /// be applied first.
    /// </summary>
    private MailAddressesEditor richTextBox = null!;
    private TextBlock moreElementsTextBlock = null!;
    /// <summary>
    /// While true, UpdateSelectedItems does nothing; only UpdateSelectedItemsDeferer sets or clears
    /// it.
    /// </summary>
    private bool deferSelectedItemsUpdate;

    /// <summary>
    /// Used in a using block: construction turns on deferral, and disposal turns it off and
    /// rebuilds SelectedItems once for the whole batch.
    /// </summary>
    private class UpdateSelectedItemsDeferer : IDisposable
    {
      private readonly RecipientTextBoxBase<TViewModel> recipientTextBox;

      public UpdateSelectedItemsDeferer(RecipientTextBoxBase<TViewModel> recipientTextBox)
      {
        this.recipientTextBox = recipientTextBox;

        recipientTextBox.deferSelectedItemsUpdate = true;
      }

      public void Dispose()
      {
        recipientTextBox.deferSelectedItemsUpdate = false;
        recipientTextBox.UpdateSelectedItems();
      }
    }

    public RecipientTextBoxBase()
      : this(CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogger>())
    {
    }

    public RecipientTextBoxBase(ILogger logger)
    {
      this.logger = logger;
      RemoveItemCommand = new DelegateCommand<TViewModel>(RemoveItem);
      ExpandGroupCommand = new DelegateCommand<TViewModel>(ExpandGroup);
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // The casts throw if the template supplies a part of another type; the null-forgiving
      // operator only silences the compiler when the part is missing.
      moreElementsTextBlock = (TextBlock)GetTemplateChild("PART_MoreElementsTextBlock")!;
      moreElementsTextBlock.MouseDown += MoreElementsTextBlockOnMouseDown;

      richTextBox = (MailAddressesEditor)GetTemplateChild("PART_RichTextBox")!;
      richTextBox.TextChanged += RichTextBoxOnTextChanged;
      richTextBox.KeyDown += RichTextBoxOnKeyDown;
      richTextBox.TextBlockLostFocus += RichTextBoxOnTextBlockLostFocus;
      richTextBox.LostFocus += RichTextBoxOnLostFocus;
      // A second TextChanged handler restores box handlers and SelectedItems after undo or redo.
      richTextBox.TextChanged += RichTextBoxHandleUndoOnTextChanged;
      richTextBox.PreviewTextInput += RichTextBoxOnPreviewTextInput;
      richTextBox.GotFocus += RichTextBoxOnGotFocus;
      GotFocus += OnGotFocus;

      // Routes every paste and drop into the editor through PasteCommandHandler, which replaces
      // the default paste.
      DataObject.AddPastingHandler(richTextBox, PasteCommandHandler);
    }

    private void MoreElementsTextBlockOnMouseDown(object sender, MouseButtonEventArgs e)
    {
      richTextBox.CaretPosition = richTextBox.CaretPosition.DocumentEnd;
      richTextBox.Focus();
      richTextBox.ScrollToEnd();
    }

    private void RichTextBoxOnGotFocus(object sender, RoutedEventArgs e)
    {
      ExpandTextBox();
    }

    /// <summary>
    /// Focus given to the control itself is passed on to the inner editor, and the event is marked
    /// handled.
    /// </summary>
    private void OnGotFocus(object sender, RoutedEventArgs e)
    {
      richTextBox.Focus();
      e.Handled = true;
    }

    /// <summary>
    /// Pending text at the caret is turned into a box first; when that happens, collapsing waits
    /// for the dispatcher to reach Loaded priority, so it runs after the new box has been laid out.
    /// </summary>
    private void RichTextBoxOnLostFocus(object sender, RoutedEventArgs e)
    {
      if (ReplaceTextWithBoxAtPosition(richTextBox.CaretPosition) != null)
      {
        Dispatcher.InvokeAsync(() =>
        {
          CollapseTextBoxAsync().Forget(logger);
        }, DispatcherPriority.Loaded);
      }
      else
      {
        CollapseTextBoxAsync().Forget(logger);
      }
    }

    /// <summary>
    /// The editor reports where and in which direction the caret left a run; Forward makes the box
    /// go before the text, not after it.
    /// </summary>
    private void RichTextBoxOnTextBlockLostFocus(object sender, TextBlockLostFocusEventArgs args)
    {
      ReplaceTextWithBoxAtPosition(args.LastPosition, args.Direction);
    }

    /// <summary>
    /// SelectedItems is rebuilt here unless a deferer is active, in which case the rebuild happens
    /// when the deferer is disposed.
    /// </summary>
    private InlineUIContainer AddItem(IEmailAddress email, TextPointer? insertPosition)
    {
      TViewModel recipientViewModel = GetRecipientViewModel(email);
      InlineUIContainer container = CreateContainer(recipientViewModel, insertPosition);

      UpdateSelectedItems();

      return container;
    }

    /// <summary>
    /// The whole run at the caret is emptied, so any partly typed text is dropped and replaced by
    /// the box; the change block makes this one undo step.
    /// </summary>
    internal override void AddRecipient (IEmailAddress mailAddress)
    {
      using var _ = richTextBox.DeclareChangeBlock();

      if (richTextBox.CaretPosition.Parent is Run currentRun)
      {
        currentRun.Text = string.Empty;
      }

      var container = AddItem(mailAddress, richTextBox.CaretPosition);
      richTextBox.CaretPosition = container.ElementEnd;
    }

    /// <summary>
    /// The view model comes from the DataContext's view model first, then from the address itself
    /// if it is already a TViewModel, and otherwise a new one is created.
    /// </summary>
    private TViewModel GetRecipientViewModel(IEmailAddress emailAddress)
    {
      if (DataContext is IMailAddressesBoxViewModel<TViewModel> mailAddressesBoxViewModel)
      {
        return mailAddressesBoxViewModel.GetRecipientViewModel(emailAddress);
      }

      if (emailAddress is TViewModel recipientViewModelViewModel)
      {
        return recipientViewModelViewModel;
      }

      return CreateRecipientViewModel(emailAddress.Address, emailAddress.Name);
    }

    protected abstract TViewModel CreateRecipientViewModel(string mailAddress, string displayName);

    private void PasteCommandHandler(object sender, DataObjectPastingEventArgs args)
    {
      PasteCommandHandlerAsync(args).Forget();
    }

    /// <summary>
    /// The default paste is always cancelled, even when the text turns out to be blank and nothing
    /// is inserted.
    /// </summary>
    private async Task PasteCommandHandlerAsync(DataObjectPastingEventArgs e)
    {
      e.CancelCommand();
      string mailAddressesText = (string)e.DataObject.GetData(DataFormats.UnicodeText);
      if (!string.IsNullOrWhiteSpace(mailAddressesText))
      {
        MailAddressesEditor? dragSource = e.DataObject.GetData("DragSource") as MailAddressesEditor;
        bool sourceAndTargetAreDifferent = dragSource != richTextBox;
        if (!e.IsDragDrop)
        {
          // A normal paste replaces the current selection, as typing would.
          richTextBox.Selection.Text = string.Empty;
        }
        else if (dragSource is not null && sourceAndTargetAreDifferent)
        {
          await dragSource.ScrollToHomeAsync();
        }
        if (e.DataObject.GetData(typeof(IReadOnlyCollection<EmailData>)) is not IReadOnlyCollection<IEmailAddress> mailAddresses)
        {
          mailAddresses = mailAddressesText.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                                            .Where(x => !string.IsNullOrWhiteSpace(x))
                                            .Select(x => EmailData.FromString(x.Trim())).ToList();
        }
        if (mailAddresses.Any())
        {
          // Drops from a different editor go at the end of the document; pastes and drags within
          // this editor go at the caret.
          TextPointer insertPosition = e is { IsDragDrop: true } && sourceAndTargetAreDifferent ? richTextBox.Document.ContentEnd : richTextBox.CaretPosition;
          InlineUIContainer? lastAdded = null;
          using (DeferSelectedItemsUpdate())
          {
            foreach (var mailAddress in mailAddresses)
            {
              lastAdded = AddItem(mailAddress, insertPosition);
              insertPosition = lastAdded.ElementEnd;
            }

            // lastAdded is set here because the collection was checked to be non-empty; a valid
            // last box puts the caret one position past it.
            if (((TViewModel)lastAdded!.DataContext!).IsValid)
            {
              richTextBox.CaretPosition = insertPosition.GetPositionAtOffset(1, LogicalDirection.Forward);
            }
            else
            {
              // Convert the container back to a normal text
              richTextBox.Paragraph.Inlines.Remove(lastAdded);
              // Called by hand to detach the Unloaded handler of the removed box; its
              // SelectedItems rebuild is skipped here because deferral is active, and happens when
              // the deferer is disposed.
              InlineUiContainerOnUnloaded(lastAdded, null!);
              richTextBox.CaretPosition = insertPosition;
              // An invalid last address goes back in as plain text, so the user can correct it.
              richTextBox.CaretPosition.InsertTextInRun(((TViewModel)lastAdded.DataContext).DisplayName);
              richTextBox.CaretPosition = ((Run)richTextBox.CaretPosition.Parent).ElementEnd;
            }
          }
        }
        if (e.IsDragDrop)
        {
          if (sourceAndTargetAreDifferent)
          {
            if (dragSource is not null)
            {
              // Text moved from another editor is removed from that editor under its own deferer,
              // so its SelectedItems is rebuilt once; the cast requires the source editor's
              // templated parent to be a RecipientTextBoxBase of the same TViewModel.
              using (((RecipientTextBoxBase<TViewModel>)dragSource.TemplatedParent).DeferSelectedItemsUpdate())
              {
                dragSource.Selection.Text = string.Empty;
              }
            }
            richTextBox.Focus();
          }
          FixCaretPositionWithDelay();
        }
      }
    }

    private void FixCaretPositionWithDelay()
    {
      FixCaretPositionWithDelayAsync().Forget();
    }

    /// <summary>
    /// The 100 ms delay lets the drop finish before the editor adjusts the caret.
    /// </summary>
    private async Task FixCaretPositionWithDelayAsync()
    {
      await Task.Delay(100);
      richTextBox.FixCaretPosition();
    }

    /// <summary>
    /// Reports the trimmed text of the run at the caret, or null when the caret is not in a run.
    /// </summary>
    private void RichTextBoxOnTextChanged(object sender, TextChangedEventArgs e)
    {
      var currentText = (richTextBox.CaretPosition.Parent as Run)?.Text?.Trim();
      RaiseTextInput(currentText);
    }

    private void RichTextBoxHandleUndoOnTextChanged(object sender, TextChangedEventArgs e)
    {
      if (e.UndoAction == UndoAction.Undo
          || e.UndoAction == UndoAction.Redo)
      {
        // When we do "Undo" or "Redo" we have to handle the recreation of the removed inline containers
        // so we can correctly display the UI and handle the SelectedItems correctly
        var paragraph = richTextBox.Paragraph;
        if (paragraph is not null)
        {
          // A box that undo or redo brings back is not in SelectedItems, so this finds exactly the
          // boxes that have to be wired up again.
          var inlineUiContainers = paragraph.Inlines.OfType<InlineUIContainer>();
          foreach (var inlineUiContainer in inlineUiContainers)
          {
            TViewModel temp = (TViewModel)inlineUiContainer.DataContext;
            if (!SelectedItems.Contains(temp))
            {
              // We first unsubscribe so for the case when the we're doing "Undo" and
              // we're not yet removed and we would end up attaching the event handlers again,
              // which is similar to a race condition
              inlineUiContainer.Unloaded -= InlineUiContainerOnUnloaded;
              inlineUiContainer.Unloaded += InlineUiContainerOnUnloaded;

              inlineUiContainer.MouseLeftButtonDown -= InlineUiContainerOnMouseLeftButtonDown;
              inlineUiContainer.MouseLeftButtonDown += InlineUiContainerOnMouseLeftButtonDown;

              // Now that we know that we have all this done - Update SelectedItems
              // so the UI behaves well
              UpdateSelectedItems();
            }
          }
        }
      }
    }

    /// <summary>
    /// A separator character is swallowed only when there was text to convert; otherwise it is
    /// typed as usual.
    /// </summary>
    private void RichTextBoxOnPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      if (e.Text is ";" or "," or ":")
      {
        ReplaceTextWithBoxAtCurrentPositionAndMoveCaret(e);
      }
    }

    /// <summary>
    /// Enter and Tab behave the same way: with no pending text the key keeps its normal effect,
    /// such as moving focus.
    /// </summary>
    private void RichTextBoxOnKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Enter || e.Key == Key.Tab)
      {
        ReplaceTextWithBoxAtCurrentPositionAndMoveCaret(e);
      }
    }

    private void ReplaceTextWithBoxAtCurrentPositionAndMoveCaret(RoutedEventArgs e)
    {
      var inlineUiContainer = ReplaceTextWithBoxAtPosition(richTextBox.CaretPosition);
      if (inlineUiContainer != null)
      {
        richTextBox.CaretPosition = inlineUiContainer.ElementEnd;
        e.Handled = true;
      }
    }

    /// <summary>
    /// Returns null and changes nothing when the text at the position is empty or only whitespace;
    /// otherwise it inserts a box and clears that text as a single undo step.
    /// </summary>
    private InlineUIContainer? ReplaceTextWithBoxAtPosition(TextPointer position, LogicalDirection direction = LogicalDirection.Backward)
    {
      InlineUIContainer? inlineUiContainer = null;

      // The range covers all text between the nearest boxes around the position, spaces included,
      // so "[box] ab|c [box]" gives "abc".
      TextRange textRange = GetTextRangeAt(position);
      string textToConvert = textRange.Text.Trim();

      if (!string.IsNullOrEmpty(textToConvert))
      {
        using var _ = richTextBox.DeclareChangeBlock();

        var insertionPosition = direction == LogicalDirection.Forward ? textRange.Start : textRange.End;
        inlineUiContainer = AddItem(EmailData.FromString(textToConvert), insertionPosition);

        if (textRange.Text.EndsWith(Environment.NewLine))
        {
          // When the range ends with a line break, its end is moved back by the newline length
          // plus one position before the text is cleared.
          textRange = new TextRange(textRange.Start, textRange.End.GetPositionAtOffset(-Environment.NewLine.Length - 1)!);
        }

        textRange.Text = string.Empty;
      }

      return inlineUiContainer;
    }

    public ObservableCollection<TViewModel> SelectedItems
    {
      get => (ObservableCollection<TViewModel>)GetValue(SelectedItemsProperty);
      set => SetValue(SelectedItemsProperty, value);
    }

    /// <summary>
    /// Changing the property moves the change subscription from the old collection to the new one,
    /// after removing the old boxes and creating new ones.
    /// </summary>
    private static void OnSelectedItemsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
    {
      var recipientTextBox = (RecipientTextBoxBase<TViewModel>)dependencyObject;
      if (args.OldValue is ObservableCollection<TViewModel> oldCollection)
      {
        recipientTextBox.RemoveAllItems();
        oldCollection.CollectionChanged -= recipientTextBox.SelectedItemsOnCollectionChanged;
      }

      if (args.NewValue is ObservableCollection<TViewModel> newCollection)
      {
        recipientTextBox.OnItemsAdded(newCollection);
        newCollection.CollectionChanged += recipientTextBox.SelectedItemsOnCollectionChanged;
      }
    }

    /// <summary>
    /// Only Add, Remove and Reset change the boxes; other actions such as Replace or Move leave
    /// them as they are.
    /// </summary>
    private void SelectedItemsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
    {
      switch (args.Action)
      {
        case NotifyCollectionChangedAction.Add:
          OnItemsAdded(args.NewItems!.Cast<TViewModel>().ToList());
          break;

        case NotifyCollectionChangedAction.Remove:
          args.OldItems!.Cast<TViewModel>().ForEach(OnItemRemoved);
          break;

        case NotifyCollectionChangedAction.Reset:
          RemoveAllItems();
          break;
      }
    }

    /// <summary>
    /// Only the boxes are removed; text the user has typed stays.
    /// </summary>
    private void RemoveAllItems()
    {
      richTextBox.Paragraph.Inlines.RemoveAll(inline => inline is InlineUIContainer);
    }

    /// <summary>
    /// The boxes are built later on the dispatcher, so they appear after the current work finishes;
    /// they are always appended to the end of the paragraph, wherever the items were inserted in
    /// the collection.
    /// </summary>
    private void OnItemsAdded(IReadOnlyCollection<TViewModel> recipientViewModels)
    {
      if (recipientViewModels.Any())
      {
        Dispatcher.InvokeAsync(() =>
        {
          var paragraph = richTextBox.Paragraph;
          // An empty document may have no paragraph, so one is created for the boxes.
          if (paragraph is null)
          {
            paragraph = new Paragraph();
            richTextBox.Document.Blocks.Add(paragraph);
          }
          foreach (var recipientViewModel in recipientViewModels)
          {
            var container = CreateContainer(recipientViewModel);
            paragraph.Inlines.Add(container);
          }

          // A focused editor gets its caret moved to the end after layout; an unfocused one only
          // gets a new arrange pass.
          if (richTextBox.IsFocused)
          {
            Dispatcher.InvokeAsync(() => richTextBox.CaretPosition = richTextBox.CaretPosition.DocumentEnd, DispatcherPriority.Loaded);
          }
          else
          {
            Dispatcher.InvokeAsync(() => richTextBox.InvalidateArrange(), DispatcherPriority.Loaded);
          }
        });
      }
    }

    /// <summary>
    /// With no insertion position the container is not yet in the document, and the caller adds it;
    /// the handlers attached here are what keep SelectedItems up to date.
    /// </summary>
    private InlineUIContainer CreateContainer(TViewModel recipientViewModel, TextPointer? insertionPosition = null)
    {
      var inlineUiContainer = new InlineUIContainer(new MailAddressesBoxBoxItem(), insertionPosition)
      {
        DataContext = recipientViewModel
      };
      inlineUiContainer.Unloaded += InlineUiContainerOnUnloaded;
      inlineUiContainer.MouseLeftButtonDown += InlineUiContainerOnMouseLeftButtonDown;

      return inlineUiContainer;
    }

    /// <summary>
    /// A single click selects the whole box unless the selection already covers it, and a double
    /// click turns the box back into editable text; errors from either are logged and not thrown
    /// on.
    /// </summary>
    private void InlineUiContainerOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (e.ClickCount == 1)
      {
        var container = (InlineUIContainer)sender;
        try
        {
          if (!richTextBox.Selection.Contains(container.ElementStart) || !richTextBox.Selection.Contains(container.ElementEnd))
          {
            richTextBox.Selection.Select(container.ElementStart, container.ElementEnd);
          }
        }
        catch (Exception exception)
        {
          logger.LogError(exception);
        }
      }
      else if (e.ClickCount == 2)
      {
        var container = (InlineUIContainer)sender;
        var viewModel = (TViewModel)container.DataContext;
        try
        {
          // Pending text at the caret is made into a box first, so it does not merge with the
          // display name inserted next.
          ReplaceTextWithBoxAtPosition(richTextBox.CaretPosition);

          using (var _ = richTextBox.DeclareChangeBlock())
          {
            richTextBox.Paragraph.Inlines.Remove(container);
            richTextBox.CaretPosition.InsertTextInRun(viewModel.DisplayName!);
            richTextBox.CaretPosition = ((Run)richTextBox.CaretPosition.Parent).ElementEnd;
          }

          e.Handled = true;
        }
        catch (Exception exception)
        {
          logger.LogError(exception);
        }
      }
    }

    /// <summary>
    /// Walks forward until an embedded box or the content end, and backward until a box or the
    /// content start; paragraph boundaries do not stop the walk.
    /// </summary>
    private TextRange GetTextRangeAt(TextPointer pointer)
    {
      TextPointer start = richTextBox.Document.ContentStart;
      TextPointer end = richTextBox.Document.ContentEnd;

      TextPointer? nextStringEndPointer = pointer;
      while (nextStringEndPointer is not null && nextStringEndPointer.CompareTo(end) < 0)
      {
        if (nextStringEndPointer.GetPointerContext(LogicalDirection.Forward) is TextPointerContext.EmbeddedElement)
        {
          break;
        }

        nextStringEndPointer = nextStringEndPointer.GetNextContextPosition(LogicalDirection.Forward);
      }

      end = nextStringEndPointer!;

      TextPointer? nextStringStartPointer = pointer;
      while (nextStringStartPointer is not null && nextStringStartPointer.CompareTo(start) > 0)
      {
        if (nextStringStartPointer.GetPointerContext(LogicalDirection.Backward) is TextPointerContext.EmbeddedElement)
        {
          break;
        }

        nextStringStartPointer = nextStringStartPointer.GetNextContextPosition(LogicalDirection.Backward);
      }

      start = nextStringStartPointer!;

      return new TextRange(start, end);
    }

    /// <summary>
    /// The handler removes itself, so a container that is loaded again, as after redo, must be
    /// wired up anew, which RichTextBoxHandleUndoOnTextChanged does.
    /// </summary>
    private void InlineUiContainerOnUnloaded(object sender, RoutedEventArgs e)
    {
      if (!richTextBox.IsFocused)
      {
        richTextBox.InvalidateArrange();
      }

      UpdateSelectedItems();

      ((InlineUIContainer)sender).Unloaded -= InlineUiContainerOnUnloaded;
    }

    private void ConsolidateEmptyRuns()
    {
      // There is a strange behavior in the RichTextBox but it only affects the SelectedItems where the Unloaded event
      // is not raised so my theory is that this does not affect the visible control its just that the events are not raised
      //
      // E.g. Have this string "Test <space> <space> test2" and see how many Runs are there

      var runsToRemove = richTextBox.Paragraph.Inlines.OfType<Run>()
                              .Where(r => r.Text == " " && r.PreviousInline is Run)
                              .ToList();

      // The runs are collected into a list first, because removing inlines while their collection
      // is being enumerated would throw.
      runsToRemove.ForEach(r => richTextBox.Paragraph.Inlines.Remove(r));

      // Runs holding exactly two spaces are cut down to one.
      var runsToConsolidate = richTextBox.Paragraph.Inlines.OfType<Run>()
                              .Where(r => r.Text == "  ")
                              .ToList();

      runsToConsolidate.ForEach(r => r.Text = " ");

      // Here we have one more thing to do - our first run - if it has one space, we replace it with string.Empty.
      // This is added since I found some special cases where we were having one space and then we end up not being able
      // to delete it since each time the Text is empty we have "one" characted - return/tab/etc but we can't select it and
      // we can't delete it
      Run? firstRun = richTextBox.Paragraph.Inlines.FirstInline as Run;
      if (firstRun is not null &&
          firstRun.Text == " ")
      {
        firstRun.Text = string.Empty;
      }
    }

    /// <summary>
    /// Removes only the first box whose DataContext is that same object.
    /// </summary>
    private void OnItemRemoved(TViewModel recipientViewModel)
    {
      var inlineUiContainer = GetItemContainer(recipientViewModel);
      richTextBox.Paragraph.Inlines.Remove(inlineUiContainer);
    }

    /// <summary>
    /// DataContext is typed as object, so this compares references; the result is null when no box
    /// matches.
    /// </summary>
    private InlineUIContainer GetItemContainer(TViewModel recipientViewModel)
    {
      return richTextBox.Paragraph.Inlines.OfType<InlineUIContainer>()
                        .FirstOrDefault(x => x.DataContext == recipientViewModel)!;
    }

    public DelegateCommand<TViewModel> RemoveItemCommand { get; }

    /// <summary>
    /// Only the box is removed; SelectedItems follows through the box's Unloaded handler.
    /// </summary>
    private void RemoveItem(TViewModel recipientViewModel)
    {
      var inlineUiContainer = GetItemContainer(recipientViewModel);
      richTextBox.Paragraph.Inlines.Remove(inlineUiContainer);
    }

    public DelegateCommand<TViewModel> ExpandGroupCommand { get; }

    private void ExpandGroup(TViewModel group)
    {
      ExpandGroupAsync(group).Forget();
    }

    private async Task ExpandGroupAsync(TViewModel group)
    {
      // Needs the DataContext to be an IMailAddressesBoxViewModel, or the cast throws; a null
      // result leaves the group box in place.
      var contacts = await ((IMailAddressesBoxViewModel<TViewModel>)DataContext).ExpandGroupAsync(group);

      if (contacts is not null)
      {
        var container = GetItemContainer(group);
        var insertPosition = container.ElementStart;

        using var _ = richTextBox.DeclareChangeBlock();
        // Declared after the change block, so it is disposed first and SelectedItems is rebuilt
        // once, before the undo unit closes.
        using var __ = DeferSelectedItemsUpdate();

        richTextBox.Paragraph.Inlines.Remove(container);
        foreach (var contact in contacts)
        {
          // Each contact goes right after the one before, so the contacts keep the returned order
          // where the group box was.
          insertPosition = AddItem(contact, insertPosition).ElementEnd;
        }
      }
    }

    private void ExpandTextBox()
    {
      richTextBox.HideInvisibleItems = false;
    }

    /// <summary>
    /// Scrolling home first means the collapsed view shows the first recipients.
    /// </summary>
    private async Task CollapseTextBoxAsync()
    {
      await richTextBox.ScrollToHomeAsync();
      richTextBox.HideInvisibleItems = true;
    }

    private void UpdateSelectedItems()
    {
      if (!deferSelectedItemsUpdate)
      {
        // The handler is detached so that the Reset raised by Clear does not remove every box, and
        // it is reattached in finally even if the rebuild throws.
        SelectedItems.CollectionChanged -= SelectedItemsOnCollectionChanged;

        try
        {
          SelectedItems.Clear();
          if (richTextBox.Paragraph is { } paragraph)
          {
            var inlineUIContainers = paragraph.Inlines.OfType<InlineUIContainer>().Select(x => x.DataContext);
            SelectedItems.AddRange(inlineUIContainers.Cast<TViewModel>());
          }
        }
        finally
        {
          SelectedItems.CollectionChanged += SelectedItemsOnCollectionChanged;
        }
      }
    }

    /// <summary>
    /// Deferers do not nest: disposing any one of them clears the flag, even if another is still
    /// open.
    /// </summary>
    private IDisposable DeferSelectedItemsUpdate()
    {
      return new UpdateSelectedItemsDeferer(this);
    }
  }
}
