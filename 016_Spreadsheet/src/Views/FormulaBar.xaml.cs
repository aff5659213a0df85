/*
 * Runs the spreadsheet's formula bar. The name box combo and the defined-name list jump to cells
 * through the GotoName command. The Insert Function drop-down fills itself once from the engine's
 * function names, and touch selection handles move the formula box's text selection.
 * ActualToMaxWidthConverter limits a width to what the splitter and border leave free.
 * MenuItemStyleSelector builds a style for each menu item at run time, and function items execute
 * InserFunction. FormulaBox refuses keyboard focus when protection or a pivot table forbids
 * editing the active cell, and after a sheet change it takes focus back without repeating the
 * protection check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Fluent;
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.Controls.Behaviors;
using MiraLor;
using QuareFen.Windows;
using ExcelApp;
using ExcelLibInterop;
using Spreadsheet;
using Spreadsheet.UserControls;
using Spreadsheet.ViewModels;
using OfficeSuite.Localization.Resources;
using QuareFen.Localization.Resources;
using Spreadsheet.EventSources;
using Spreadsheet.Controls;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Interaction logic for FormulaBar.xaml
    /// </summary>
    public partial class FormulaBar : UserControl
    {
        public FormulaBar()
        {
            InitializeComponent();
            // Insert Function with no function named (the Formulas tab's button) opens the function list (fx).
            GlobalControlEvents.ShowFunctions += (sender, e) => InsertFunctionDropDownButton.IsDropDownOpen = true;
        }

        /// <summary>
        /// Enter and Escape are marked handled so the combo and its parents don't act on them too.
        /// Every other key passes through.
        /// </summary>
        private void ActiveRangeCombo_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    // Typing B5 and pressing Enter executes GotoName with "#do#B5". If the sender
                    // is not a ComboBox, the null text joins as empty and only the prefix is sent.
                    ExcelCommands.GotoName.Execute("#do#" + (sender as System.Windows.Controls.ComboBox)?.Text, null);
                    e.Handled = true;
                    break;

                case Key.Escape:
                    // Escape sends the prefix with no name, then raises a selection change with
                    // the flags false and true.
                    ExcelCommands.GotoName.Execute("#do#" + string.Empty, null);
                    GlobalControlEvents.OnSelectionDidChanged(this, new Spreadsheet.EventSources.SelectionChangedEventArgs(false, true));
                    e.Handled = true;
                    break;

                default:// handle all others - to make the statement ready for extensions if needed
                    break;
            }
        }

        /// <summary>
        /// The clicked element's DataContext must be a DefinedNameItem. Clicks on anything else are
        /// ignored.
        /// </summary>
        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is DefinedNameItem definedNameItem)
            {
                ExcelApp.ExcelCommands.GotoName.Execute("#do#" + definedNameItem.Name, null);
            }
        }

        /// <summary>
        /// The Insert Function drop-down is the only popup this closes.
        /// </summary>
        public void CloseAllPopups()
        {
            InsertFunctionDropDownButton.IsDropDownOpen = false;
        }

        /// <summary>
        /// While a drag is in progress, a move is dropped if either selection edge is unset or the
        /// horizontal movement is under 0.01. A completed selection is always passed on.
        /// </summary>
        private void TouchSelectionManipulators_SelectionBoxChanged(SelectionBoxChangeArg arg)
        {
            if (!arg.TextSelectionCompleted)
            {
                //this move is needed for grouping actions with the first move, to be handled one step at a time no matter what speed makes the user
                if (this.FormulaBox.SelectionStartPosition == null || this.FormulaBox.SelectionEndPosition == null || Math.Abs(arg.Direction.X) < 0.01)
                    return;
            }
            this.FormulaBox.MoveSelection(arg.Direction, isStartEdge: arg.IsStartEdge, textSelectionCompleted: arg.TextSelectionCompleted);
        }

        /// <summary>
        /// The protection check runs first and closes the drop-down again at once. Otherwise the
        /// list is built only while it is empty, so later openings reuse the same items.
        /// </summary>
        private void InsertFunctionDropDownButton_DropDownOpened(object sender, EventArgs e)
        {
            if (ExcelLib.CanUnProtectSheet())
            {
                GaldeTix.Show(OfficeStrings.ProtectionPreventsCellChange, InternationalStrings.SheetsApplicationName);
                InsertFunctionDropDownButton.IsDropDownOpen = false;
            }
            else if (InsertFunctionDropDownButton.Items.Count == 0)
            {
                // The engine's functions, an item each, which MenuItemStyleSelector styles to send InserFunction
                // with the function's name.
                var selector = new MenuItemStyleSelector();
                foreach (string name in ExcelLib.GetFunctionNames())
                {
                    var item = new Fluent.MenuItem { Header = name };
                    // A FunctionUIData item takes the selector's function branch, so clicking the
                    // item executes InserFunction with its name.
                    item.Style = selector.SelectStyle(new FunctionUIData { Name = name }, item);
                    InsertFunctionDropDownButton.Items.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// The value is the width available to the bound element. The parameter must be a UIElement
    /// inside a FormulaBar, whose splitter and border widths plus 4 are subtracted.
    /// </summary>
    public class ActualToMaxWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FormulaBar formulaBar = (parameter as UIElement).FindParent<FormulaBar>(false);
            double widthOfOtherElements = formulaBar.Splitter.ActualWidth + formulaBar.Border.ActualWidth + 4;
            // With a width of 500, a splitter of 5 and a border of 100, the result is 500 - 109 =
            // 391. Results below zero are clamped to 0.
            double result = (double)value - widthOfOtherElements;
            return result < 0 ? 0 : result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back throws, so only one-way bindings can use this converter.
            throw new NotImplementedException("Can not convert back!");
        }
    }

    /// <summary>
    /// Builds a new Style for each item, based on the application's default MenuItem style so the
    /// theme's look is kept. The icon and icon column are removed, and the automation id is set to
    /// the item's name.
    /// </summary>
    public class MenuItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is FunctionCategoryUIData functionCategoryUIData)
            {
                Style originalMenuItemStyle = Application.Current.TryFindResource(typeof(System.Windows.Controls.MenuItem)) as Style;
                Style style = new Style(typeof(System.Windows.Controls.MenuItem), originalMenuItemStyle);
                style.Setters.Add(new Setter { Property = System.Windows.Controls.MenuItem.IconProperty, Value = null });
                style.Setters.Add(new Setter { Property = System.Windows.Automation.AutomationProperties.AutomationIdProperty, Value = functionCategoryUIData.Name });
                style.Setters.Add(new Setter { Property = MenuItemBehavior.IconColumnWidthProperty, Value = 0.0 });
                // The category's submenu uses a fresh instance of this selector, so its entries
                // are styled by these same rules.
                style.Setters.Add(new Setter { Property = ItemsControl.ItemContainerStyleSelectorProperty, Value = new MenuItemStyleSelector() });

                //when many functions, to be able to navigate with arrows grouped identically with pressed letters
                if (functionCategoryUIData.Functions.Count > 15)
                {
                    // The behavior goes on the container itself, not in the style. The submenu
                    // height is capped at 300 only when there are more than 15 functions.
                    var scrollViewerKeyboardNavigationWhenMouseOver = new ScrollViewerContinuousKeyboardNavigationWhenMouseOverBehavior();
                    Interaction.GetBehaviors(container).Add(scrollViewerKeyboardNavigationWhenMouseOver);

                    style.Setters.Add(new Setter { Property = MenuItemBehavior.SubMenuDropDownMaxHeightProperty, Value = 300.0 });
                }

                return style;
            }
            else if (item is FunctionUIData functionUIData)
            {
                // Function entries are Fluent menu items, so their base style is the Fluent
                // MenuItem resource.
                Style originalMenuItemStyle = Application.Current.TryFindResource(typeof(Fluent.MenuItem)) as Style;
                Style style = new Style(typeof(Fluent.MenuItem), originalMenuItemStyle);
                style.Setters.Add(new Setter { Property = System.Windows.Controls.MenuItem.CommandProperty, Value = ExcelCommands.InserFunction });
                style.Setters.Add(new Setter { Property = System.Windows.Controls.MenuItem.CommandParameterProperty, Value = functionUIData.Name });
                style.Setters.Add(new Setter { Property = System.Windows.Controls.MenuItem.IconProperty, Value = null });
                style.Setters.Add(new Setter { Property = System.Windows.Automation.AutomationProperties.AutomationIdProperty, Value = functionUIData.Name });
                style.Setters.Add(new Setter { Property = MenuItemBehavior.IconColumnWidthProperty, Value = 0.0 });

                return style;
            }

            // Items of any other type get the base selector's result.
            return base.SelectStyle(item, container);
        }
    }

    internal class FormulaBox : FormulaBoxBase
    {
        public FormulaBox()
        {
            GlobalControlEvents.TopFormulaBoxShouldTakeFocus += GlobalControlEvents_TopFormulaBoxShouldTakeFocus;
        }

        /// <summary>
        /// EditMode becomes true only if it has no value yet. The protection check is skipped while
        /// _ignore_protection is set, but the pivot table check always runs. A refusal moves focus
        /// to the main view, shows a message and returns false.
        /// </summary>
        protected override bool CheckOnGotKeyboardFocus()
        {
            bool result = base.CheckOnGotKeyboardFocus();
            if (!EditMode.HasValue)
                EditMode = true;

            if (!_ignore_protection && ExcelLib.ProtectionForbidsSetActiveCellText())
            {
                GlobalControlEvents.OnMainViewShouldTakeFocus(this, EventArgs.Empty);
                GaldeTix.Show(OfficeStrings.ProtectionPreventsCellChange, InternationalStrings.SheetsApplicationName);

                result = false;
            }
            else if (ExcelLib.PivotTableForbidsSetActiveCellText())
            {
                GlobalControlEvents.OnMainViewShouldTakeFocus(this, EventArgs.Empty);
                GaldeTix.Show(OfficeStrings.Err_CantChangePivotTable, InternationalStrings.SheetsApplicationName);

                result = false;
            }

            return result;
        }

        /// <summary>
        /// The in-place editor is shown only when the selected sheet is the one editing began on.
        /// When focused, the box restarts reference-select mode with its current text, the initial
        /// sheet and the caret. It then refocuses with the protection check skipped, and the base
        /// update runs last.
        /// </summary>
        protected override void UpdateOnSheetChange()
        {
            if (_initialSheet != ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name)
            {
                ViewModelsFactory.FormulaBoxViewModel.InPlaceEditVisible = false;
            }
            else
            {
                ViewModelsFactory.FormulaBoxViewModel.InPlaceEditVisible = true;
            }

            if (_focused)
            {
                QuitSelectRefMode();

                EnterSelectRefMode(TextWithFormat.Text, _initialSheet, SelectionStart, false, false, false, true);
            }

            if (_focused)
            {
                _ignore_protection = true;
                Keyboard.Focus(this);
            }

            base.UpdateOnSheetChange();
        }

        /// <summary>
        /// If another FormulaBoxBase sent the event, its selection is copied here before focus is
        /// taken. The protection check is skipped because _ignore_protection is set.
        /// </summary>
        private void GlobalControlEvents_TopFormulaBoxShouldTakeFocus(object sender, EventArgs e)
        {
            if (sender is FormulaBoxBase formulaBox)
            {
                Select(formulaBox.SelectionStart, formulaBox.SelectionLength);
            }

            _ignore_protection = true;
            Keyboard.Focus(this);
        }

        /// <summary>
        /// Arrow handling runs only for keys that the base handler left unhandled.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (!e.Handled)
            {
                previewArrows(e);
            }
        }
    }
}
