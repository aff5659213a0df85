/*
 * Extends a WPF ComboBox so that typed or clicked text is committed into the two-way bindable
 * SelectedObject string, and runs Command with CommandParameter on commit. Text is committed on
 * Return or Tab, when the inner text box loses focus while the drop-down is closed, or when a
 * drop-down item is released with the mouse. Escape and rejected input put Text back to
 * SelectedObject. Each change of SelectedObject is copied into _objectValue and announced as
 * ObjectValue through PropertyChanged. IsValidInput, GetItem, GetItemString and AddToRecent are
 * overridable hooks for derived combo boxes.
 */
using MiraLor.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.IO.Compression;
using Telerik.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation;


namespace MiraLor
{
    public class RadRibbonItemsComboBox : ComboBox, INotifyPropertyChanged
    {
        #region events and eventhandlers
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region DP's
        public static readonly DependencyProperty CommandProperty = 
            DependencyProperty.Register("Command", typeof(ICommand), typeof(RadRibbonItemsComboBox), new FrameworkPropertyMetadata(null));

        [Description("Command"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(RadRibbonItemsComboBox), new FrameworkPropertyMetadata(null));
        
        [Description("CommandParameter"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public object CommandParameter
        {
            get { return (object)GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string and binds two-way, so commits written here flow back to the
        /// bound source; the callback keeps _objectValue and ObjectValue in step with it.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register("SelectedObject", typeof(string), typeof(RadRibbonItemsComboBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(SelectedObjectPropertyChanged)));
        [Description("SelectedObject"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string SelectedObject
        {
            get { return (string)GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        /// <summary>
        /// When true, RestoreFocus does nothing, so keyboard focus stays where the key or mouse
        /// handling left it instead of moving to the main window.
        /// </summary>
        public static readonly DependencyProperty AvoidRestoreFocusToMainWindowProperty =
            DependencyProperty.Register("AvoidRestoreFocusToMainWindow", typeof(bool), typeof(RadRibbonItemsComboBox), new PropertyMetadata(false));

        public bool AvoidRestoreFocusToMainWindow
        {
            get { return (bool)GetValue(AvoidRestoreFocusToMainWindowProperty); }
            set { SetValue(AvoidRestoreFocusToMainWindowProperty, value); }
        }
        #endregion

        #region Constructor
        public RadRibbonItemsComboBox()
        {
            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(RadRibbonComboBox_PreviewKeyDown);
            this.GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(RadRibbonComboBox_GotKeyboardFocus);
            this.LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(RadRibbonComboBox_LostKeyboardFocus);            
        }
        #endregion

        #region Props

        IInputElement _oldFocus;                // use this value when return focus after selecting value with mouse/return key
        DependencyObject _textBox;      // textbox object from ribbon

        String _objectValue;        // keeps text val before vTextBox loose focus

        /// <summary>
        /// The getter resolves the cached string through GetItem, so in this base class it returns
        /// null unless a subclass overrides GetItem.
        /// </summary>
        public object ObjectValue
        {
            get
            {
                String strVal = _objectValue;
                if (strVal == null)
                    return null;

                return GetItem(strVal);
            }
            // Only the cached string changes here; SelectedObject and PropertyChanged are left
            // alone. With the base GetItemString, setting a non-string such as 5 stores an empty
            // string.
            set
            {
                var strOldVal = _objectValue;
                if (value is null)
                {
                    if (strOldVal != null)
                    {
                        _objectValue = null;
                    }
                }
                else if (strOldVal != GetItemString(value))
                {
                    _objectValue = GetItemString(value);
                }
            }
        }

        /// <summary>
        /// Caches the first non-null text box found; while the lookup returns null, it is repeated
        /// on every access.
        /// </summary>
        protected DependencyObject GetTextBoxObject
        {
            get
            {
                if (_textBox != null)
                    return _textBox;

                return _textBox = FocusBehavior.GetTextBox(this);
            }
        }

        #endregion

        #region Utils

        /// <summary>
        /// Maps null to null and a string to itself; every other value becomes an empty string
        /// unless a subclass overrides this.
        /// </summary>
        virtual protected string GetItemString(object val)
        {
            if (val is null)
                return null;
            if (val is String)
                return (String)val;

            return String.Empty;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        
        // check if Text meets ComboBox criteria
        protected void UpdateSelectedObject(bool bExecute = false)
        {
            // Nothing happens when Text already equals SelectedObject, so the command is not
            // re-run for unchanged text. Unlike the key handler, this path does not call
            // AddToRecent.
            if (this.SelectedObject != this.Text)
            {
                if (IsValidInput(this.Text))
                {
                    this.SelectedObject = this.Text;

                    if (bExecute && Command != null)
                        Command.Execute(CommandParameter);
                }
                else
                {
                    this.Text = this.SelectedObject;
                }
            }
        }

        /// <summary>
        /// The base version accepts every text, so the revert branches only take effect in
        /// subclasses that reject input.
        /// </summary>
        virtual protected bool IsValidInput(String text)
        {
            return true;
        }

        virtual protected object GetItem(String name)
        {
            return null;
        }

        virtual protected void AddToRecent(String newitem)
        {
        }

        /// <summary>
        /// The sender may be the TextBlock itself or a container; in the latter case the first
        /// TextBlock found among its children supplies the committed text.
        /// </summary>
        protected void ComboBoxItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock item = sender as TextBlock;

            if (item == null)
            {
                var temp = (sender as FrameworkElement).FindAnyChildByType(typeof(TextBlock));
                if (temp != null)
                {
                    item = temp as TextBlock;
                }
            }

            if (item != null)
            {
                // The drop-down is closed, the text recorded as recent and SelectedObject set
                // before Command runs, so the command sees the new selection; focus moves last.
                this.IsDropDownOpen = false;
                AddToRecent(item.Text);
                this.SelectedObject = item.Text;
                if (Command != null)
                    Command.Execute(CommandParameter);

                RestoreFocus();
            }
        }

        #endregion

        #region DP Callbacks
        /// <summary>
        /// Runs for every change source (binding, keys, mouse), so ObjectValue listeners are
        /// notified whenever SelectedObject changes.
        /// </summary>
        static void SelectedObjectPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                RadRibbonItemsComboBox sender = d as RadRibbonItemsComboBox;
                if (sender != null)
                {
                    sender._objectValue = sender.SelectedObject;
                    sender.OnPropertyChanged("ObjectValue");
                }
            }
        }
        #endregion

        #region Event Handlers

        private void RadRibbonComboBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return and Tab both commit, but in a different order: Return restores focus before
            // running the command, while Tab runs the command and then moves focus left with Shift
            // or right without it.
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Tab)
            {
                this.IsDropDownOpen = false;
                // Validity is computed once so the command below runs only for text that was
                // accepted, never after a revert.
                bool bValid = IsValidInput(this.Text);
                if (bValid)
                {
                    AddToRecent(this.Text);
                    this.SelectedObject = this.Text;
                }
                else
                {
                    this.Text = this.SelectedObject;
                }

                if (e.Key == System.Windows.Input.Key.Return)
                {
                    RestoreFocus();

                    if (bValid && Command != null)
                        Command.Execute(CommandParameter);
                }
                if (e.Key == System.Windows.Input.Key.Tab)
                {
                    if (bValid && Command != null)
                        Command.Execute(CommandParameter);

                    if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
                        this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Left));
                    else
                        this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Right));
                }

                // Marking the key handled keeps the ComboBox's own Return and Tab processing from
                // running as well.
                e.Handled = true;

                _oldFocus = null;
            }
            // Escape discards any edit by restoring the last committed SelectedObject, and runs no
            // command.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Text = this.SelectedObject;
                this.IsDropDownOpen = false;
                RestoreFocus();
                e.Handled = true;
            }
        }

        private void RadRibbonComboBox_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // save only focus old element - not ourself
            if (e.OldFocus != this)
                _oldFocus = e.OldFocus;
        }

        /// <summary>
        /// Focus moving between other parts of the control is ignored; only the inner text box
        /// losing focus counts as leaving the editor.
        /// </summary>
        private void RadRibbonComboBox_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // we are interested only when lost TextBox focus
            if (e.OldFocus != GetTextBoxObject)
                return;

            // While the drop-down is open no commit happens here; a mouse pick is committed by
            // ComboBoxItem_PreviewMouseUp instead. Example: Text "abc" with SelectedObject "ab"
            // becomes SelectedObject "abc" and Command runs; equal values do nothing.
            if (!IsDropDownOpen)
            {
                UpdateSelectedObject(true);
                e.Handled = true;
            }

            _oldFocus = null;
        }
        #endregion


        /// <summary>
        /// Called after Return, Escape and mouse selection, but not after Tab, which moves focus
        /// itself.
        /// </summary>
        private void RestoreFocus()
        {
            if (!AvoidRestoreFocusToMainWindow)
                EldaNix.Current.MainWindow.Focus();
        }
    }
}
