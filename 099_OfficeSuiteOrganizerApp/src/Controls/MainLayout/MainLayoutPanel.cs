namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using OfficeSuite.Framework.Wpf;
    using OfficeSuite.Organizer.Common.Enums;
    using OfficeSuite.Organizer.Wpf.Interfaces;

    /// <summary>
    /// Main layout panel. 
    /// Shows the mail (vertical or horizontal), calendar or contacts layout 
    /// depending on <see cref="MainLayoutType"/> and <see cref="MailLayoutType"/> properties. 
    /// </summary>
    public class MainLayoutPanel : Panel, IResizableLayout
    {
        #region Fields
        /// <summary>
        /// The array is sized by the number of CommandId names, so adding an enum member grows the
        /// cache automatically. Member values must stay contiguous from 0 because they are used as
        /// indexes.
        /// </summary>
        private static readonly int CommandsCount = Enum.GetNames(typeof(CommandId)).Length;

#pragma warning disable SA1310

        private static readonly RoutedUICommand[] InternalCommands = new RoutedUICommand[CommandsCount];
#pragma warning restore SA1310

        /// <summary>
        /// The calendar layout part definitions
        /// </summary>
        private LayoutPartDefinitionCollection calendarLayoutPartDefinitions;

        /// <summary>
        /// The horizontl layout part definitions
        /// </summary>
        private LayoutPartDefinitionCollection horizontalLayoutPartDefinitions;

        /// <summary>
        /// The vertical layout part definitions
        /// </summary>
        private LayoutPartDefinitionCollection verticalLayoutPartDefinitions;

#pragma warning disable SA1401

        /// <summary>
        /// The Main Layout Type
        /// </summary>
        public static readonly DependencyProperty MainLayoutTypeProperty = DependencyProperty.Register(
            "MainLayoutType",
            typeof(MainLayoutType),
            typeof(MainLayoutPanel),
            new FrameworkPropertyMetadata(MainLayoutType.Mail, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// The mail layout options
        /// </summary>
        public static readonly DependencyProperty MailLayoutOptionsProperty = DependencyProperty.Register(
            "MailLayoutOptions",
            typeof(MailLayoutOptions),
            typeof(MainLayoutPanel),
            new FrameworkPropertyMetadata(MailLayoutOptions.None, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// The mail layout type
        /// </summary>
        public static readonly DependencyProperty MailLayoutTypeProperty = DependencyProperty.Register(
            "MailLayoutType",
            typeof(MailLayoutType),
            typeof(MainLayoutPanel),
            new FrameworkPropertyMetadata(MailLayoutType.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));
#pragma warning restore SA1401



        #endregion

        #region Properties
        private VerticalLayout verticalLayout;
        private HorizontalLayout horizontalLayout;
        private CalendarLayout calendarLayout;
        private HorizontalLayout contactsLayout;

        /// <summary>
        /// Gets the definitions of the calendar layout.
        /// </summary>
        /// <value>The part definitions.</value>
        public LayoutPartDefinitionCollection CalendarLayoutPartDefinitions
        {
            get
            {
                if (this.calendarLayoutPartDefinitions == null)
                {
                    // The collection is created lazily and bound to this panel as owner. As a
                    // result the getter never returns null, so the null checks in LogicalChildren
                    // always pass.
                    this.calendarLayoutPartDefinitions = new LayoutPartDefinitionCollection(this);
                }

                return this.calendarLayoutPartDefinitions;
            }
        }

        /// <summary>
        /// Gets the definitions of the horizontal layout.
        /// </summary>
        /// <value>The part definitions.</value>
        public LayoutPartDefinitionCollection HorizontalLayoutPartDefinitions
        {
            get
            {
                if (this.horizontalLayoutPartDefinitions == null)
                {
                    this.horizontalLayoutPartDefinitions = new LayoutPartDefinitionCollection(this);
                }

                return this.horizontalLayoutPartDefinitions;
            }
        }


        /// <summary>
        /// Gets the definitions of the vertical layout.
        /// </summary>
        /// <value>The part definitions.</value>
        public LayoutPartDefinitionCollection VerticalLayoutPartDefinitions
        {
            get
            {
                if (this.verticalLayoutPartDefinitions == null)
                {
                    this.verticalLayoutPartDefinitions = new LayoutPartDefinitionCollection(this);
                }

                return this.verticalLayoutPartDefinitions;
            }
        }

        /// <summary>
        /// All the logical children of this panel
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                // Part definitions are reported as logical children next to the visual children.
                // This lets bindings and resource lookups on LayoutPartDefinition elements resolve
                // through this panel.
                foreach (object child in this.Children)
                {
                    yield return child;
                }

                if (this.HorizontalLayoutPartDefinitions != null)
                {
                    foreach (LayoutPartDefinition part in this.HorizontalLayoutPartDefinitions)
                    {
                        yield return part;
                    }
                }

                if (this.VerticalLayoutPartDefinitions != null)
                {
                    foreach (LayoutPartDefinition part in this.VerticalLayoutPartDefinitions)
                    {
                        yield return part;
                    }
                }

                if (this.CalendarLayoutPartDefinitions != null)
                {
                    foreach (LayoutPartDefinition part in this.CalendarLayoutPartDefinitions)
                    {
                        yield return part;
                    }
                }
            }
        }

        private LayoutBase CurrentLayout
        {
            get
            {
                // The layout objects are created in the Initialized handler. Reading this before
                // initialization returns a null field, and the callers then fail.
                if (MainLayoutType == MainLayoutType.Mail)
                {
                    if (this.MailLayoutType == MailLayoutType.Vertical)
                    {
                        // The current MailLayoutOptions are pushed into the vertical layout each
                        // time it is selected. As a result, changing the options (which
                        // invalidates measure) takes effect on the next pass.
                        verticalLayout.MailLayoutOptions = this.MailLayoutOptions;
                        return verticalLayout;
                    }
                    else if (this.MailLayoutType == MailLayoutType.Horizontal)
                    {
                        return horizontalLayout;
                    }
                }
                else if (MainLayoutType == MainLayoutType.Calendar)
                {
                    return calendarLayout;
                }
                else if (MainLayoutType == MainLayoutType.Contacts)
                {
                    return contactsLayout;
                }

                // This is reached for any unhandled enum value, including a MailLayoutType other
                // than Vertical or Horizontal.
                throw new NotSupportedException();
            }
        }
        #endregion

        #region MainLayoutType

        /// <summary>
        /// Gets or sets the Main Layout Type
        /// </summary>
        public MainLayoutType MainLayoutType
        {
            get => (MainLayoutType)GetValue(MainLayoutTypeProperty);
            set => SetValue(MainLayoutTypeProperty, value);
        }
        #endregion


         #region MailLayoutOptions

        /// <summary>
        /// Gets or sets the mail layout options.
        /// </summary>
        /// <value>The options of the mail layout.</value>
        public MailLayoutOptions MailLayoutOptions
        {
            get => (MailLayoutOptions)GetValue(MailLayoutOptionsProperty);
            set => SetValue(MailLayoutOptionsProperty, value);
        }
        #endregion

        #region MailLayoutType

        /// <summary>
        /// Gets or sets the mail layout type.
        /// </summary>
        /// <value>The type of the mail layout.</value>
        public MailLayoutType MailLayoutType
        {
            get => (MailLayoutType)GetValue(MailLayoutTypeProperty);
            set => SetValue(MailLayoutTypeProperty, value);
        }
        #endregion

        /// <summary>
        /// Measures the child elements of a <see cref="T:System.Windows.Controls.Panel" /> in anticipation of arranging them during the <see cref="M:System.Windows.Controls.Panel.ArrangeOverride(System.Windows.Size)" /> pass.
        /// </summary>
        /// <param name="availableSize">Size that represents the available size that given to child. Specify <see cref="F:System.Double.PositiveInfinity" /> as the value of available size to measure content to its natural (infinite space) size.</param>
        /// <returns>The size that is required by the child elements.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The calendar layout is measured even when another layout is shown. This happens only
            // once, so that its parts get sizes before it is first displayed.
            this.MeasureCalendarLayoutIfCan(availableSize);
            return this.CurrentLayout.MeasureOverride(availableSize);
        }

        private bool calendarLayoutMeasured = false;

        private void MeasureCalendarLayoutIfCan(Size availableSize)
        {
            // The calendar layout is measured once, as soon as the available size is finite

            if (!this.calendarLayoutMeasured && !double.IsInfinity(availableSize.Width) && !double.IsInfinity(availableSize.Height))
            {
                this.calendarLayout.MeasureOverride(availableSize);
                this.calendarLayoutMeasured = true;
            }
        }

        /// <summary>
        /// When implemented in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement" /> derived class.
        /// </summary>
        /// <param name="finalSize">The size that this element should use to arrange itself and its children.</param>
        /// <returns>The size that the element actually used after layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            return this.CurrentLayout.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Initialized the layout system event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">event args</param>
        private void MainLayoutPanel_Initialized(object sender, EventArgs e)
        {
            // The contacts layout shares the horizontal part definitions with the mail horizontal
            // layout. Sizes changed in one view therefore appear in the other.
            this.verticalLayout = new VerticalLayout(this, this.VerticalLayoutPartDefinitions);
            this.horizontalLayout = new HorizontalLayout(this, this.HorizontalLayoutPartDefinitions, HorizontalLayoutType.Mail);
            this.calendarLayout = new CalendarLayout(this, this.CalendarLayoutPartDefinitions);
            this.contactsLayout = new HorizontalLayout(this, this.HorizontalLayoutPartDefinitions, HorizontalLayoutType.Contacts);
        }
        #region ILogicalParentElement Members

        /// <summary>
        /// Occurs when Resizing operations Were Completed.
        /// </summary>
        public event EventHandler<EventArgs> ResizingCompleted;

        /// <summary>
        /// Occurs when Resizing operations Were Started.
        /// </summary>
        public event EventHandler<EventArgs> ResizingStarted;

        /// <summary>
        /// This exposes the protected AddLogicalChild so that the part definition collections can
        /// attach their items as logical children of this panel.
        /// </summary>
        internal void AddLogicalChildInternal(object child)
        {
            this.AddLogicalChild(child);
        }
        
        #endregion

        /// <summary>
        /// Raises the ResizingCompleted() event.
        /// </summary>
        public void RaiseResizingCompleted()
        {
            if (ResizingCompleted != null)
            {
                ResizingCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the ResizingStarted() event.
        /// </summary>
        public void RaiseResizingStarted()
        {
            if (ResizingStarted != null)
            {
                ResizingStarted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles the <see cref="MainLayoutPanel.ChangeDisplayModeCommand"/> command.
        /// </summary>
        /// <param name="sender">The object where the command handler is attached.</param>
        /// <param name="e">The event data for the <see cref="MainLayoutPanel.ChangeDisplayModeCommand"/> command.</param>
        private static void OnDisplayModeChanged(object sender, ExecutedRoutedEventArgs e)
        {
            MainLayoutPanel mainLayoutPanel = sender as MainLayoutPanel;

            if (mainLayoutPanel != null)
            {
                object parameter = e.Parameter;

                // A parameter that is not a DisplayMode, including null, is ignored without error.
                if (parameter is DisplayMode)
                {
                    var displayMode = (DisplayMode)(parameter);
                    // The command source, which is the element that raised the command, is passed
                    // on so the layout can tell which part to change.
                    mainLayoutPanel.ChangeState(e.Source, displayMode);
                }
            }
        }

        /// <summary>
        /// Changes the display mode.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="displayMode">The display mode.</param>
        public void ChangeState(object sender, DisplayMode displayMode)
        {
            this.CurrentLayout.ChangeState(sender, displayMode);
        }

        #region ChangeDisplayMode
        /// <summary>
        /// Represents the command for the change display mode.
        /// </summary>
        public static RoutedUICommand ChangeDisplayModeCommand
        {
            get => EnsureCommand(CommandId.ChangeDisplayMode);
        }
        #endregion

        #region Commands

        // Command bindings are set at class level in the static constructor,
        // so the commands are allocated once per app domain, and not per instance.


        /// <summary>
        /// Registers the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="executed">The executed.</param>
        /// <param name="canExecute">The can execute.</param>
        private static void RegisterCommand(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandBinding binding = new CommandBinding(command, executed, canExecute);
            CommandManager.RegisterClassCommandBinding(typeof(MainLayoutPanel), binding);
        }

        /// <summary>
        /// Ensures that the commands are allocated for this app domain.
        /// </summary>
        /// <param name="commandId">The command id.</param>
        /// <returns>The command, or null for an unknown id.</returns>
        private static RoutedUICommand EnsureCommand(CommandId commandId)
        {
            // The byte-backed enum cast cannot be negative. The range check still rejects values
            // outside the declared members.
            int cmdId = (int)(commandId);

            if (cmdId < 0 || cmdId >= CommandsCount)
            {
                return null;
            }

            // The lock makes lazy creation thread-safe so that every caller gets the same
            // RoutedUICommand instance. Command bindings match by instance.
            lock (InternalCommands.SyncRoot)
            {
                if (InternalCommands[cmdId] == null)
                {
                    RoutedUICommand command = new RoutedUICommand(commandId.ToString(), commandId.ToString(), typeof(MainLayoutPanel));
                    InternalCommands[cmdId] = command;
                }
            }

            return InternalCommands[cmdId];
        }

        #region CommandId enum
        private enum CommandId : byte
        {
            ChangeDisplayMode
        }
        #endregion

        static MainLayoutPanel()
        {
            // Access to ChangeDisplayModeCommand here creates the command before it is bound.
            // CanExecute is always true, and availability is decided later in
            // OnDisplayModeChanged.
            RegisterCommand(ChangeDisplayModeCommand, OnDisplayModeChanged, (s, e) => { e.CanExecute = true; });
        }

        /// <summary>
        /// Get the part definition instance for the specified element
        /// </summary>
        /// <param name="layoutPartElement">The element of the layout part.</param>
        /// <returns>The part definition, or null if none is found.</returns>
        public static LayoutPartDefinition GetPartDefinition(DependencyObject layoutPartElement)
        {
            LayoutPartDefinition layoutPartDefinition = null;
            // The nearest MainLayoutPanel ancestor is used. The lookup is done only against the
            // layout active at the time of the call, so an element of a hidden layout gives null.
            var mainLayoutPanel = layoutPartElement.FindParent<MainLayoutPanel>(false);
            
            if (mainLayoutPanel != null)
            {
                mainLayoutPanel.CurrentLayout.TryGetLayoutPartDefinitionFromElement(layoutPartElement, out layoutPartDefinition);
            }
            
            return layoutPartDefinition;
        }

        #endregion

        public MainLayoutPanel()
        {
            // The layouts are built on Initialized rather than in the constructor. At that point
            // the part definitions declared in markup have already been added to the collections.
            this.Initialized += this.MainLayoutPanel_Initialized;
        }
    }
}
