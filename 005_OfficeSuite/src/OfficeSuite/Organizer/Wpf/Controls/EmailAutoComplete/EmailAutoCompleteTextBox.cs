/*
 * Base class for an email-entry autocomplete box built on RadAutoCompleteBox. The constructor
 * registers a paste handler that cancels any paste without Unicode text. It also hooks Loaded so
 * that, when IsReadonly is set, the inner watermark text box is made transparent and disabled.
 * OnApplyTemplate caches the PART_ListBox suggestion list. IsRadListBoxItem uses that list to
 * detect focus moving into or out of the drop-down, which ShouldAddItem reports to subclasses.
 * Subclasses also get address splitting, validation and the CustomItemAdded event.
 */
namespace OfficeSuite.Organizer.Wpf.Controls.EmailAutoComplete
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using OfficeSuite.Organizer.Core.Utils;
    using OfficeSuite.Organizer.Wpf.Events;
    using Telerik.Windows.Controls;
    using DataFormats = System.Windows.DataFormats;

    public abstract class EmailAutoCompleteTextBox : RadAutoCompleteBox
    {
        /// <summary>
        /// Attached property with a default of false. It is read only once, in OnLoaded, so it has
        /// to be set before the control loads to take effect there.
        /// </summary>
        public static readonly DependencyProperty IsReadonlyProperty =
           DependencyProperty.RegisterAttached("IsReadonly", typeof(bool), typeof(EmailAutoCompleteTextBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public static void SetIsReadonly(UIElement element, bool value)
        {
            element.SetValue(IsReadonlyProperty, value);
        }

        public static bool GetIsReadonly(UIElement element)
        {
            return (bool)element.GetValue(IsReadonlyProperty);
        }

        public event EventHandler<CustomItemAddedEventArgs> CustomItemAdded;

        public bool IsReadonly
        {
            get
            {
                return GetIsReadonly(this);
            }
            set
            {
                SetIsReadonly(this, value);
            }
        }

        private RadListBox suggestionsDropDown;

        protected EmailAutoCompleteTextBox()
        {
            // Registered once per instance, so every paste into this box passes through
            // ExecutePaste before it is applied.
            DataObject.AddPastingHandler(this, ExecutePaste);
            this.Loaded += this.OnLoaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing part yields null. A part of another type throws from the cast inside
            // GetRequiredTemplateChild.
            this.suggestionsDropDown = this.GetRequiredTemplateChild<RadListBox>("PART_ListBox");
        }

        /// <summary>
        /// Returns false when focus comes from, or goes to, an item or the ScrollViewer of the
        /// suggestion list. This lets a subclass tell a move within its own drop-down apart from
        /// focus really leaving the box.
        /// </summary>
        protected bool ShouldAddItem(KeyboardFocusChangedEventArgs e)
        {
            if (this.IsRadListBoxItem(e.OldFocus)
                || this.IsRadListBoxItem(e.NewFocus))
            {
                return false;
            }

            return true;
        }

        protected virtual void OnCustomItemAdded(CustomItemAddedEventArgs e)
        {
            this.CustomItemAdded?.Invoke(this, e);
        }

        protected virtual void ExecutePaste(object sender, DataObjectPastingEventArgs e)
        {
            // The second argument allows data that can be converted to Unicode text, so plain-text
            // sources are still accepted.
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
                e.CancelCommand();
        }

        private bool IsRadListBoxItem(object focus)
        {
            DependencyObject depObj = focus as DependencyObject;
            // ContainerFromElement walks up from the focused element to the item container inside
            // suggestionsDropDown. Only a RadListBoxItem container counts here.
            var result = (depObj != null && ItemsControl.ContainerFromElement(this.suggestionsDropDown, depObj) is RadListBoxItem);

            if (!result)
            {
                // Focus on the list's scroll area, for example after clicking its scrollbar, is
                // treated like focus on an item.
                ScrollViewer scroll = this.suggestionsDropDown.FindChildByType<ScrollViewer>();
                result = (Equals(focus, scroll));
            }

            return result;
        }

        private T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
        {
            return (T)this.GetTemplateChild(childName);
        }

        protected bool IsValidEmail(string text)
        {
            return MailValidation.IsValidEmailAddress(text);
        }
        protected string[] ExtractEmails(string text)
        {
            return text.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.IsReadonly)
            {
                EmailAutoCompleteTextBox editBox = sender as EmailAutoCompleteTextBox;

                if (editBox is not null)
                {
                    // Only the first RadWatermarkTextBox found among the box's children is
                    // changed.
                    var textBox = editBox.ChildrenOfType<RadWatermarkTextBox>().FirstOrDefault();

                    if (textBox is not null)
                    {
                        textBox.Background = Brushes.Transparent;
                        textBox.IsReadOnly = true;
                        textBox.IsEnabled = false;
                    }
                }
            }
        }
    }
}
