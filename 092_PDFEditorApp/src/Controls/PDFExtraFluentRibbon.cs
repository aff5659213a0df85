/*
 * Fluent ribbon subclass that ties tab selection to application state. It subscribes to the Prism
 * TabSelectedEvent so that other code can select a tab by its id. On each selection change it
 * calls OnSelected on the new PDFExtraFluentRibbonTabItem and OnUnselected on the old one. A
 * selected tab item leaves edit mode, may stop annotation insertion and reports a page view. In
 * content automation mode the ribbon's automation peer also exposes the buttons found in the
 * "AdditionalContent" presenter.
 */
using Fluent;
using QuareFen.Wpf.Controls;
using PDFEditorApp.PubSubEvents;
using PDFEditorApp.Utils;
using PDFEditorApp.Views.Ribbon.Tabs;
using Prism.Events;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using PDFCommon;
using PDFCommon.Utils;
using PDF.Controls;
using Button = System.Windows.Controls.Button;
using ContentPresenter = System.Windows.Controls.ContentPresenter;
using PDFBaseAppNS = PDFCommon;
using PDFExtraNS = PDFEditorApp;
using TabItem = System.Windows.Controls.TabItem;


namespace PDFEditorApp.Controls
{
    public class PDFExtraFluentRibbon : Ribbon
    {
        public PDFExtraFluentRibbon()
            : base()
        {
            SelectedTabChanged += PDFExtraRadRibbonView_SelectionChanged;
            // Resolved through the service locator in the constructor, so the container must be
            // configured before any ribbon is created.
            IEventAggregator aggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            aggregator.GetEvent<TabSelectedEvent>().Subscribe(SelectTab);
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            if (MiraLor.AppConfiguration.AutomationMode == QuareFen.Wpf.Enums.AutomationMode.Content)
                return new PDFExtraFluentRibbonAutomationPeer(this);

            return base.OnCreateAutomationPeer();
        }

        private void PDFExtraRadRibbonView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes are forwarded only when exactly one item was added or removed, and the new
            // tab's OnSelected runs before the old tab's OnUnselected.
            if (e.AddedItems.Count == 1)
            {
                PDFExtraFluentRibbonTabItem addedTabItem = e.AddedItems[0] as PDFExtraFluentRibbonTabItem;
                addedTabItem.OnSelected();
            }
            if (e.RemovedItems.Count == 1)
            {
                PDFExtraFluentRibbonTabItem removedTabItem = e.RemovedItems[0] as PDFExtraFluentRibbonTabItem;
                removedTabItem.OnUnselected();
            }
        }

        private void SelectTab(PDfExtraTab tabId)
        {
            PDFExtraFluentRibbonTabItem tab =
                TabControl?.Items
                .OfType<PDFExtraFluentRibbonTabItem>()
                .SingleOrDefault(i => i.Id == tabId);

            // Skipping a tab that is already selected avoids running OnSelected again. When the
            // ribbon is minimized the selection is cleared right after it is set, so no tab stays
            // selected.
            if (tab != null && SelectedTabItem != tab)
            {
                SelectedTabItem = tab;
                if (IsMinimized)
                {
                    SelectedTabItem = null;
                }
            }
        }
    }

    internal class PDFExtraFluentRibbonAutomationPeer : Fluent.Automation.Peers.RibbonAutomationPeer
    {
        private readonly PDFExtraFluentRibbon owner;

        public PDFExtraFluentRibbonAutomationPeer(PDFExtraFluentRibbon owner)
            : base(owner)
        {
            this.owner = owner;
        }

        protected override System.Collections.Generic.List<System.Windows.Automation.Peers.AutomationPeer> GetChildrenCore()
        {
            var lpeerChildren = base.GetChildrenCore();

            var tabControl = owner.ChildrenOfType<RibbonTabControl>()?.SingleOrDefault();
            // Searches the tab control's visual tree for the ContentPresenter named
            // "AdditionalContent"; if none is found, only the base children are returned.
            var ccc = tabControl?.ChildrenOfType<ContentPresenter>()?.Where(cp => cp.Name == "AdditionalContent")?.SingleOrDefault();

            var buttons = ccc?.ChildrenOfType<Button>();

            // New ButtonAutomationPeer objects are created each time the children are requested.
            if (buttons != null)
                lpeerChildren.AddRange(buttons.Select(b => new System.Windows.Automation.Peers.ButtonAutomationPeer(b)));

            return lpeerChildren;
        }
    }

    public class PDFExtraFluentRibbonTabItem : RibbonTabItem
    {
        /// <summary>
        /// Set to the nearest ancestor ribbon on Loaded and null before that.
        /// </summary>
        protected PDFExtraFluentRibbon ribbonView;

        public PDFExtraFluentRibbonTabItem() : base()
        {
            Loaded += PDFExtraRadRibbonTab_Loaded;
        }

        public PDfExtraTab Id { get; set; }

        private void PDFExtraRadRibbonTab_Loaded(object sender, RoutedEventArgs e)
        {
            // Fixes Width to the measured width on every Loaded event, so the tab keeps that size
            // afterwards.
            Width = ActualWidth;
            ribbonView = this.ParentOfType<PDFExtraFluentRibbon>();
        }

        public virtual void OnSelected()
        {
            var pdfDoc = PDFApplication.ActivePdfDocumentViewModel;
            // If the active document is in an edit mode, it is switched back to its preferred
            // interaction mode.
            if (pdfDoc?.InteractionMode.IsEdit() == true)
                 PDFCommands.SwitchEditing.Execute(PDFApplication.ActivePdfDocumentViewModel.PreferredInteractionMode, PDFApplication.MainWindow);

            var activeDoc = PDFApplication.ActivePdfDocumentViewModel;
            // Insertion is stopped when there is no active document or when an annotation type
            // other than None is selected for insertion.
            if (activeDoc == null || activeDoc.SelectedAnnotation != Annotation.None)
                PDFCommands.StopInsertingAnnotation.Execute(null, PDFApplication.MainWindow);

            if (MiraLor.OfficeDocumentApplication.Current.MainWindow.IsInitialized)
            {
                // For example, a tab class named ViewTab inside a window class named MainWindow is
                // reported as "MainWindow/ViewTab".
                string pageTrackingName = $"{MiraLor.OfficeDocumentApplication.Current.MainWindow.GetType().Name}/{GetType().Name}";
                MiraLor.Utils.Analytics.MSGA4Analytics.ReplacePageView(pageTrackingName);
            }
        }

        public virtual void OnUnselected() { }
    }
}
