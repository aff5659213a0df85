/*
 * A WPF panel that delegates measuring, arranging and display-mode changes to one of three layout
 * objects. MainLayoutType and MailLayoutType select the object through CurrentLayout. Each layout
 * object is created when Initialized fires and receives its own LayoutPartDefinitionCollection, so
 * measure and arrange depend on that event having run. A class-wide routed command,
 * ChangeDisplayMode, carries a DisplayMode parameter to the current layout's ChangeState. The part
 * definitions are reported as logical children alongside the panel's children. GetPartDefinition
 * finds the definition for an element inside the panel through whichever layout is active.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;

namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    // Summary:
    //     Defines an area within which child elements are positioned using specific
    //     layout arrangements.
    public class MainLayoutPanel : Panel, IResizableLayout
    {
        /// <summary>
        /// AffectsMeasure makes a change of layout type re-measure the panel, which is what
        /// switches CurrentLayout on screen.
        /// </summary>
        public static readonly DependencyProperty MainLayoutTypeProperty =
            DependencyProperty.Register(
                nameof(MainLayoutType),
                typeof(MainLayoutType),
                typeof(MainLayoutPanel),
                new FrameworkPropertyMetadata(
                    MainLayoutType.Mail,
                    FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty MailLayoutTypeProperty =
            DependencyProperty.Register(
                nameof(MailLayoutType),
                typeof(MailLayoutType),
                typeof(MainLayoutPanel),
                new FrameworkPropertyMetadata(
                    MailLayoutType.Horizontal,
                    FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Layout objects that do the real work; they stay null until MainLayoutPanel_Initialized
        /// runs.
        /// </summary>
        private VerticalLayout verticalLayout;

        private HorizontalLayout horizontalLayout;

        private CalendarLayout calendarLayout;

        /// <summary>
        /// Backing fields for the lazily created collections, one per layout.
        /// </summary>
        private LayoutPartDefinitionCollection calendarLayoutPartDefinitions;

        private LayoutPartDefinitionCollection horizontalLayoutPartDefinitions;

        private LayoutPartDefinitionCollection verticalLayoutPartDefinitions;

        /// <summary>
        /// Set after the calendar layout has been measured once with a finite size; it is never
        /// reset.
        /// </summary>
        private bool calendarLayoutMeasured;

        /// <summary>
        /// Each enum value doubles as an index into InternalCommands, and CommandsCount is derived
        /// from the number of its names.
        /// </summary>
        private enum CommandId : byte
        {
            ChangeDisplayMode,
        }

        private static readonly int CommandsCount = Enum.GetNames(typeof(CommandId)).Length;
        
        /// <summary>
        /// Filled lazily by EnsureCommand, so each command id maps to a single shared instance.
        /// </summary>
        private static readonly RoutedUICommand[] InternalCommands = new RoutedUICommand[CommandsCount];

        /// <summary>
        /// Binds the command once for the whole class, and every instance can always execute it.
        /// </summary>
        static MainLayoutPanel()
        {
            RegisterCommand(ChangeDisplayModeCommand, OnDisplayModeChanged, (s, e) => { e.CanExecute = true; });
        }

        public MainLayoutPanel()
        {
            // Layout objects are built on Initialized rather than here, so that part definitions
            // declared in markup are already in the collections when the layouts receive them.
            Initialized += MainLayoutPanel_Initialized;
        }

        /// <summary>
        /// Ignores invocations that do not come from a MainLayoutPanel or have a parameter that is
        /// not a DisplayMode. The command's original source is passed on as the sender.
        /// </summary>
        private static void OnDisplayModeChanged(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutPanel = sender as MainLayoutPanel;

            if (layoutPanel != null)
            {
                if (e.Parameter is DisplayMode displayMode)
                {
                    layoutPanel.ChangeState(e.Source, displayMode);
                }
            }
        }

        private void MainLayoutPanel_Initialized(object sender, EventArgs e)
        {
            this.verticalLayout = new VerticalLayout(this, this.VerticalLayoutPartDefinitions);
            this.horizontalLayout = new HorizontalLayout(this, this.HorizontalLayoutPartDefinitions);
            this.calendarLayout = new CalendarLayout(this, this.CalendarLayoutPartDefinitions);
        }

        /// <summary>
        /// Created on first access with this panel as owner, so markup can add items before
        /// Initialized. Reading the property, including from LogicalChildren, creates an empty
        /// collection.
        /// </summary>
        public LayoutPartDefinitionCollection CalendarLayoutPartDefinitions
        {
            get
            {
                if (this.calendarLayoutPartDefinitions == null)
                {
                    this.calendarLayoutPartDefinitions = new LayoutPartDefinitionCollection(this);
                }

                return this.calendarLayoutPartDefinitions;
            }
        }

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
        /// Mail with Vertical selects the vertical layout; Mail with any other MailLayoutType
        /// selects the horizontal one. Calendar selects the calendar layout, and every other
        /// MainLayoutType throws NotSupportedException from measure, arrange, ChangeState and
        /// GetPartDefinition.
        /// </summary>
        private LayoutBase CurrentLayout
        {
            get
            {
                if (this.MainLayoutType == MainLayoutType.Mail)
                {
                    if (this.MailLayoutType == MailLayoutType.Vertical)
                    {
                        return this.verticalLayout;
                    }
                    else
                    {
                        return this.horizontalLayout;
                    }
                }
                else if (this.MainLayoutType == MainLayoutType.Calendar)
                {
                    return this.calendarLayout;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }

        public MainLayoutType MainLayoutType
        {
            get => (MainLayoutType)GetValue(MainLayoutTypeProperty);
            set => SetValue(MainLayoutTypeProperty, value);
        }

        public MailLayoutType MailLayoutType
        {
            get => (MailLayoutType)GetValue(MailLayoutTypeProperty);
            set => SetValue(MailLayoutTypeProperty, value);
        }

        /// <summary>
        /// The calendar layout gets one measure with the first finite size even when it is not the
        /// current layout. An infinite size, such as inside a scroll viewer, postpones this until a
        /// finite one arrives. When Calendar is current, that first pass measures the calendar
        /// layout twice.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Trigger calendar nested layouts for the first time
            if (!this.calendarLayoutMeasured &&
                !double.IsInfinity(availableSize.Width) &&
                !double.IsInfinity(availableSize.Height))
            {
                calendarLayout.MeasureOverride(availableSize);
                this.calendarLayoutMeasured = true;
            }

            return this.CurrentLayout.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return this.CurrentLayout.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Lets code in the same assembly add logical children, since AddLogicalChild is protected.
        /// </summary>
        internal void AddLogicalChildInternal(object child)
        {
            this.AddLogicalChild(child);
        }

        /// <summary>
        /// Yields the panel's children first, then the horizontal, vertical and calendar part
        /// definitions, in that order.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                foreach (var child in this.Children)
                {
                    yield return child;
                }

                foreach (var item in this.HorizontalLayoutPartDefinitions)
                {
                    yield return item;
                }

                foreach (var item in this.VerticalLayoutPartDefinitions)
                {
                    yield return item;
                }

                foreach (var item in this.CalendarLayoutPartDefinitions)
                {
                    yield return item;
                }
            }
        }

        public event EventHandler<EventArgs> ResizingCompleted;

        public event EventHandler<EventArgs> ResizingStarted;

        /// <summary>
        /// Public so that other code can announce when a resize starts or ends; each event is
        /// raised only if a handler is attached.
        /// </summary>
        public void RaiseResizingCompleted()
        {
            ResizingCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseResizingStarted()
        {
            ResizingStarted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Forwards to whichever layout is current when the call is made.
        /// </summary>
        public void ChangeState(object sender, DisplayMode displayMode)
        {
            this.CurrentLayout.ChangeState(sender, displayMode);
        }

        /// <summary>
        /// Returns null for an index outside the enum. Otherwise it creates the command under a
        /// lock on first use and returns the same instance every time, so the class binding and
        /// callers share one object.
        /// </summary>
        private static RoutedUICommand EnsureCommand(CommandId commandId)
        {
            var commandIndex = (byte)commandId;
            if ((commandIndex < 0) || (commandIndex >= CommandsCount))
            {
                return null;
            }

            lock (InternalCommands.SyncRoot)
            {
                if (InternalCommands[commandIndex] == null)
                {
                    var command = new RoutedUICommand(commandId.ToString(), commandId.ToString(), typeof(MainLayoutPanel));
                    InternalCommands[commandIndex] = command;
                }
            }

            return InternalCommands[commandIndex];
        }

        public static RoutedUICommand ChangeDisplayModeCommand
        {
            get
            {
                return EnsureCommand(CommandId.ChangeDisplayMode);
            }
        }

        /// <summary>
        /// A class command binding applies to every MainLayoutPanel instance without per-instance
        /// setup.
        /// </summary>
        private static void RegisterCommand(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandManager.RegisterClassCommandBinding(
                typeof(MainLayoutPanel),
                new CommandBinding(command, executed, canExecute));
        }

        /// <summary>
        /// Returns null when FindParent finds no enclosing MainLayoutPanel. Otherwise it returns
        /// whatever the current layout's TryGetLayoutPartDefinitionFromElement puts in its out
        /// argument, ignoring that method's bool result. Only the active layout's definitions are
        /// searched.
        /// </summary>
        public static LayoutPartDefinition GetPartDefinition(DependencyObject layoutPartElement)
        {
            LayoutPartDefinition partDefinition = null;

            var layoutPanel = layoutPartElement.FindParent<MainLayoutPanel>();
            if (layoutPanel != null)
            {
                layoutPanel.CurrentLayout.TryGetLayoutPartDefinitionFromElement(layoutPartElement, out partDefinition);
            }

            return partDefinition;
        }
    }
}
