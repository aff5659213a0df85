/*
 * Base for main windows that hosts a title bar element in the template's PART_TitleBarPresenter
 * and adjusts the inherited input bindings. Setting TitleBar calls OnTitleBarChanged. That places
 * the element in the presenter at once if the window's layout root exists, and otherwise hands the
 * same attempt to EnqueueAction for later. The binding overrides check and drop one binding from
 * the no-tooltip set and return an empty tooltip set. File recovery is turned off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiraLor;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    [TemplatePart(Name = "PART_TitleBarPresenter", Type = typeof(ContentPresenter))]
    public class MainWindowBase : MSWindow
    {
        /// <summary>
        /// Defaults to null, and every change goes through OnTitleBarChanged.
        /// </summary>
        public static readonly DependencyProperty TitleBarProperty = DependencyProperty.Register(
            "TitleBar", typeof(FrameworkElement), typeof(MainWindowBase),
            new PropertyMetadata(null, OnTitleBarChanged));

        public FrameworkElement TitleBar
        {
            get => (FrameworkElement)GetValue(TitleBarProperty);
            set => SetValue(TitleBarProperty, value);
        }
        
        /// <summary>
        /// Registered with a null change callback, so changing it triggers no extra work here.
        /// </summary>
        public static readonly DependencyProperty ShellViewModelProperty = DependencyProperty.Register(
            "ShellViewModel", typeof(ShellViewModelBase), typeof(MainWindowBase),
            new PropertyMetadata(default(PropertyChangedCallback)));

        public ShellViewModelBase ShellViewModel
        {
            get
            {
                return (ShellViewModelBase)this.GetValue(MainWindowBase.ShellViewModelProperty);
            }
            set
            {
                this.SetValue(MainWindowBase.ShellViewModelProperty, value);
            }
        }
        
        /// <summary>
        /// The closure casts to OfficeWindowBase and returns true only once the layout root exists
        /// and the named presenter holds the bar. Content is assigned only when it differs, so
        /// repeat runs do not reassign the same element.
        /// </summary>
        private static void AttachBar(DependencyObject d, FrameworkElement bar, string presenter)
        {
            MainWindowBase mainWindow = d as MainWindowBase;
            Func<bool> action = new Func<bool>(() =>
            {
                OfficeWindowBase officeWindow = d as OfficeWindowBase;

                if (officeWindow != null && officeWindow.LayoutRoot != null)
                {
                    ContentPresenter presenter1 = officeWindow.GetRequiredTemplateChild<ContentPresenter>(presenter);

                    if (presenter1.Content != bar)
                    {
                        presenter1.Content = bar;
                    }

                    return true;
                }

                return false;
            });

            // If the template is not ready yet, the same closure is passed to EnqueueAction so the
            // placement can be retried later.
            if (!action())
            {
                mainWindow.EnqueueAction(action);
            }
        }

        private static void OnTitleBarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MainWindowBase)
            {
                AttachBar(d, e.NewValue as FrameworkElement, "PART_TitleBarPresenter");
            }
        }

        /// <summary>
        /// With at least two bindings, the second-to-last one must pass CheckIsPrintKeyGesture or
        /// an exception is thrown, and it is then removed. For example, five bindings lose the one
        /// at index 3 and four are returned. With fewer than two, the collection is returned as it
        /// came.
        /// </summary>
        protected override InputBindingCollection GetNoTooltipInputBindings
        {
            get
            {
                InputBindingCollection bindings = base.GetNoTooltipInputBindings;
                if (bindings != null && bindings.Count >= 2)
                {
                    if (!CheckIsPrintKeyGesture(bindings[bindings.Count - 2].Gesture))
                    {
                        throw new Exception("Invalid key binding detected");
                    }

                    bindings.RemoveAt(bindings.Count - 2);
                }

                return bindings;
            }
        }

        /// <summary>
        /// Each read creates a new empty collection.
        /// </summary>
        protected override InputBindingCollection GetTooltipInputBindings => new InputBindingCollection();

        /// <summary>
        /// Returns true for a key gesture whose key is P, or whose modifiers are exactly Control.
        /// Any gesture that is not a KeyGesture gives false.
        /// </summary>
        private bool CheckIsPrintKeyGesture(InputGesture gesture)
        {
            KeyGesture keyGesture = gesture as KeyGesture;
            if (keyGesture == null)
            {
                return false;
            }

            return keyGesture.Key == Key.P || keyGesture.Modifiers == ModifierKeys.Control;
        }

        protected override bool SupportFileRecovery => false;
    }
}
