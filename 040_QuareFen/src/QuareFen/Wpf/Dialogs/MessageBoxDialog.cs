using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using MiraLor;
using QuareFen.Localization.Resources;

namespace QuareFen.Wpf.Dialogs
{
    /// <summary>The buttons of a message box (the values of the system's message box).</summary>
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }

    /// <summary>The icon of a message box (the values of the system's message box).</summary>
    public enum MessageBoxImage
    {
        None = 0,
        Error = 16,
        Question = 32,
        Warning = 48,
        Information = 64
    }

    /// <summary>The button that closed a message box; None when it was closed otherwise.</summary>
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    public interface IMessageBoxDialog
    {
        string Title { get; set; }

        string Text { get; set; }

        MessageBoxButton MessageBoxButton { get; set; }

        MessageBoxImage MessageBoxImage { get; set; }

        DataTemplate ButtonsTemplate { get; set; }

        object GetResult();
    }

    public class CheckboxMessageBoxDialogResult
    {
        public MessageBoxResult MessageBoxResult { get; set; }

        public bool CheckboxChecked { get; set; }
    }

    public class RadioButtonMessageBoxDialogResult
    {
        public MessageBoxResult MessageBoxResult { get; set; }

        public int SelectedRadioButtonIndex { get; set; }
    }

    /// <summary>
    /// A content presenter that raises ContentChanged (bubbling) when its content changes, once the
    /// template has made the parts that a handler looks for.
    /// </summary>
    public class ObservableContentPresenter : ContentPresenter
    {
        public static readonly RoutedEvent ContentChangedEvent = EventManager.RegisterRoutedEvent(
            "ContentChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ObservableContentPresenter));

        static ObservableContentPresenter()
        {
            ContentProperty.OverrideMetadata(typeof(ObservableContentPresenter), new FrameworkPropertyMetadata(OnContentChanged));
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = (ObservableContentPresenter)d;
            presenter.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                presenter.ApplyTemplate();
                presenter.RaiseEvent(new RoutedEventArgs(ContentChangedEvent, presenter));
            }));
        }
    }

    /// <summary>
    /// The suite's message box: its icon and Text above the buttons that MessageBoxButton names (or
    /// the ButtonsTemplate); the button clicked is the dialog window's Result, which GetResult hands back after
    /// ShowDialog. The check-box and radio-button dialogs find their parts (PART_CheckBox,
    /// PART_StackPanel) in the template of the presenter between the text and the buttons, whose
    /// content is the DataContext.
    /// </summary>
    public class MessageBoxDialog : DialogWindow, IMessageBoxDialog
    {
        private readonly MessageBoxControl messageBoxControl = new MessageBoxControl();
        private readonly ContentPresenter buttonsPresenter = new ContentPresenter { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };

        public MessageBoxDialog()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            DockPanel.SetDock(buttonsPresenter, Dock.Bottom);
            DockPanel.SetDock(messageBoxControl, Dock.Top);
            var layout = new DockPanel { Margin = new Thickness(16), Children = { buttonsPresenter, messageBoxControl } };
            DataTemplate contentTemplate = CreateContentTemplate();
            if (contentTemplate != null)
            {
                var contentPresenter = new ObservableContentPresenter { ContentTemplate = contentTemplate, Margin = new Thickness(44, 8, 0, 0) };
                contentPresenter.SetBinding(ContentPresenter.ContentProperty, new Binding());
                layout.Children.Add(contentPresenter);
            }

            Content = layout;
            Loaded += (s, e) => UpdateButtons();
        }

        public string Text
        {
            get => messageBoxControl.Text;
            set => messageBoxControl.Text = value;
        }

        public MessageBoxButton MessageBoxButton { get; set; }

        public MessageBoxImage MessageBoxImage
        {
            get => messageBoxImage;
            set
            {
                messageBoxImage = value;
                messageBoxControl.IconKey = value == MessageBoxImage.None ? null : value.ToString();
            }
        }

        private MessageBoxImage messageBoxImage;

        public DataTemplate ButtonsTemplate { get; set; }

        /// <summary>The labels and results of the buttons, the first being the default.</summary>
        protected virtual IEnumerable<KeyValuePair<string, object>> GetButtons()
        {
            if (MessageBoxButton == MessageBoxButton.YesNo || MessageBoxButton == MessageBoxButton.YesNoCancel)
            {
                yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_Yes, MessageBoxResult.Yes);
                yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_No, MessageBoxResult.No);
            }
            else
            {
                yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_OK, MessageBoxResult.OK);
            }

            if (MessageBoxButton == MessageBoxButton.OKCancel || MessageBoxButton == MessageBoxButton.YesNoCancel)
            {
                yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_Cancel, MessageBoxResult.Cancel);
            }
        }

        private void UpdateButtons()
        {
            if (ButtonsTemplate != null)
            {
                buttonsPresenter.ContentTemplate = ButtonsTemplate;
                buttonsPresenter.Content = DataContext;
                return;
            }

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            bool first = true;
            foreach (var button in GetButtons())
            {
                if (button.Key == null)
                {
                    continue;
                }

                object result = button.Value;
                var control = new Button { Content = button.Key, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), IsDefault = first };
                control.Click += (s, e) => control.RaiseEvent(new DialogWindowButtonClickedEventArgs(ButtonClickedEvent, result));
                panel.Children.Add(control);
                first = false;
            }

            buttonsPresenter.Content = panel;
        }

        private DataTemplate CreateContentTemplate()
        {
            FrameworkElementFactory part;
            if (this is CheckBoxMessageBoxDialogWindow)
            {
                part = new FrameworkElementFactory(typeof(CheckBox), "PART_CheckBox");
                part.SetBinding(ContentControl.ContentProperty, new Binding(nameof(CheckBoxMessageBoxDialogWindow.CheckBoxText)) { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Window), 1) });
            }
            else if (this is RadioButtonMessageBoxDialogWindow)
            {
                part = new FrameworkElementFactory(typeof(StackPanel), "PART_StackPanel");
            }
            else
            {
                return null;
            }

            var template = new DataTemplate { VisualTree = part };
            template.Seal();
            return template;
        }
    }

    /// <summary>The base of the message boxes in the newer dialogs' style.</summary>
    public class MessageBoxDialog2Base : MessageBoxDialog
    {
    }

    public class MessageBoxDialog2 : MessageBoxDialog2Base
    {
    }

    public class CheckBoxMessageBoxDialog2Window : CheckBoxMessageBoxDialogWindow
    {
    }

    public class RadioButtonMessageBoxDialog2Window : RadioButtonMessageBoxDialogWindow
    {
        public int SelectedIndex
        {
            get => InitiallySelectedIndex;
            set => InitiallySelectedIndex = value;
        }
    }
}
