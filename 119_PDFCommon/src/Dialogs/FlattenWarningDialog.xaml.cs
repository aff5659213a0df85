using QuareFen.Framework.Wpf;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PDFCommon.Dialogs
{
    /// <summary>
    /// This class implements a dialog which warns the user about flattening process,
    /// asking for a confirmation if he really wants to continue.
    /// </summary>
    public partial class FlattenWarningDialog : DialogWindow, IDialogWindow
    {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FlattenWarningDialog" /> class.
        /// </summary>
        public FlattenWarningDialog()
        {
            // Builds the named elements declared in the XAML; they are null until this call
            // returns.
            InitializeComponent();
        }

        #region IDialogWindow Members
        /// <summary>
        /// Occurs when the window is being loaded.
        /// </summary>
        event RoutedEventHandler IDialogWindow.Loaded
        {
            // The interface events forward to the window's own events, so a handler added through
            // IDialogWindow is the same delegate a direct subscriber would add.
            add { Loaded += value; }
            remove { Loaded -= value; }
        }

        /// <summary>
        /// Occurs after the window is closed.
        /// </summary>
        event EventHandler IDialogWindow.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }

        /// <summary>
        /// Occurs before the window is closed.
        /// </summary>
        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
        {
            add { Closing += value; }
            remove { Closing -= value; }
        }

        /// <summary>
        /// Gets or sets the window that owns this window.
        /// </summary>
        /// <value>The owner dialog window.</value>
        Window IDialogWindow.Owner
        {
            // Owner must be set before ShowDialog; a modal window cannot take an owner that is not
            // visible.
            get { return Owner; }
            set { Owner = value; }
        }

        /// <summary>
        /// Gets or sets data context for a dialog window.
        /// </summary>
        /// <value>Implementation of data context.</value>
        object IDialogWindow.DataContext
        {
            // Setting DataContext here reaches every binding in the XAML, because child elements
            // inherit it.
            get { return DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Gets or sets the style used by this window.
        /// </summary>
        /// <value>The style.</value>
        Style IDialogWindow.Style
        {
            get { return Style; }
            set { Style = value; }
        }

        /// <summary>
        /// Manually closes a window.
        /// </summary>
        void IDialogWindow.Close()
        {
            // Explicit interface members are only reachable through an IDialogWindow reference, so
            // this forwards to the public Window method.
            this.Close();
        }

        /// <summary>
        /// Shows a window as a non-modal dialog box.
        /// </summary>
        /// <exception cref="InvalidOperationException"> This window has been closed</exception>
        /// <exception cref="InvalidOperationException"> A child window cannot be shown on this window instance.
        /// <para/>-or-<para/>This window already has an invisible owner window.</exception>
        /// <exception cref="InvalidOperationException">This window is owned by another window that is not visible.</exception>
        void IDialogWindow.Show()
        {
            this.Show();
        }

        /// <summary>
        /// Shows a window as a modal dialog box.
        /// </summary>
        /// <returns>false if the user doesn't click OK, true if the user clicks OK </returns>
        /// <exception cref="InvalidOperationException"> This window is already visible.<para/>-or-<para/>
        ///This window has been closed.<para/>This window's Owner property cannot be set to itself.<para/>
        ///-or-<para/>This window's Owner property cannot be set to a window that
        ///is not visible.</exception>
        /// <exception cref="Exception">OnSourceInitialized cannot run without
        /// window interop.
        ///<para>-or- </para>This window is not a top-level window and cannot run modal.</exception>
        bool? IDialogWindow.ShowDialog()
        {
            // Returns null when the window closes without DialogResult being set, so callers must
            // treat null as not confirmed.
            return this.ShowDialog();
        }
        #endregion
    }
}
