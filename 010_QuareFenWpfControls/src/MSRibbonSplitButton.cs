/*
 * Extends a ribbon split button with deferred drop-down content and fixed UI Automation ids.
 * OnApplyTemplate caches the main button and drop-down border parts and tags them with automation
 * ids. Opening the drop-down first populates the lazy content, and both opening and closing ask an
 * existing custom peer to drop its cached children. The peer rebuilds its children from the cached
 * parts and, while the AutomatableContainers flag is on and the drop-down is open, from the menu
 * panel too.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
using Fluent;

namespace QuareFen.Wpf.Controls
{
    [ContentProperty("DeferredContent")]
    public class MSRibbonSplitButton : SplitButton, ILazyLoadableControl
    {
        private readonly ILazyContentLoader lazyContentLoader;

        internal ToggleButton ButtonPart { get; private set; }
        internal Border DropDownButtonBorder { get; private set; }

        /// <summary>
        /// Looked up on every access rather than cached, so it follows the current template; it is
        /// null when the part is absent.
        /// </summary>
        internal UIElement MenuPanel => GetTemplateChild("PART_MenuPanel") as UIElement;

        public MSRibbonSplitButton()
        {
            lazyContentLoader = new LazyContentLoader<MSRibbonSplitButton>(this);
        }

        public DataTemplate DeferredContent { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ButtonPart = GetTemplateChild("PART_Button") as ToggleButton;

            DropDownButtonBorder = GetTemplateChild("downBorder") as Border;

            if (ButtonPart != null)
            {
                AutomationProperties.SetAutomationId(ButtonPart, "MainButton");
            }

            if (DropDownButtonBorder != null)
            {
                AutomationProperties.SetAutomationId(DropDownButtonBorder, "DropDownButton");
            }
        }

        protected override void OnDropDownOpened()
        {
            // Content is populated before base.OnDropDownOpened runs, so the base handling already
            // sees it.
            lazyContentLoader.Populate();
            base.OnDropDownOpened();

            // FromElement returns only a peer that already exists, so nothing is refreshed while
            // no automation client has asked for this control.
            if (UIElementAutomationPeer.FromElement(this) is MSRibbonSplitButtonAutomationPeer peer)
            {
                peer.RefreshChildren();
            }
        }

        protected override void OnDropDownClosed()
        {
            base.OnDropDownClosed();

            if (UIElementAutomationPeer.FromElement(this) is MSRibbonSplitButtonAutomationPeer peer)
            {
                peer.RefreshChildren();
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new MSRibbonSplitButtonAutomationPeer(this);
        }
    }

    public class MSRibbonSplitButtonAutomationPeer : FrameworkElementAutomationPeer
    {
        public MSRibbonSplitButtonAutomationPeer(MSRibbonSplitButton owner) : base(owner)
        {
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            var result = new List<AutomationPeer>();

            var owner = Owner as MSRibbonSplitButton;

            if (owner.ButtonPart != null)
            {
                var buttonPeer = UIElementAutomationPeer.CreatePeerForElement(owner.ButtonPart);
                result.Add(buttonPeer);
            }

            if (owner.DropDownButtonBorder != null)
            {
                var dropDown = new FrameworkElementAutomationPeer(owner.DropDownButtonBorder);
                result.Add(dropDown);
            }

            // The menu panel is listed only while the drop-down is open and the flag is set; when
            // it is closed, its items are left out of the tree.
            if (AutomatableContainers.Enabled && owner.IsDropDownOpen)
            {
                var menuPanel = owner.MenuPanel;
                if (menuPanel != null)
                {
                    var menuPeer = CreatePeerForElement(menuPanel);
                    if (menuPeer != null)
                    {
                        result.Add(menuPeer);
                    }
                }
            }
            return result;
        }

        internal void RefreshChildren()
        {
            // With the flag off the child list never depends on the drop-down state, so the cached
            // children stay valid.
            if (!AutomatableContainers.Enabled)
            {
                return;
            }

            ResetChildrenCache();
        }
    }
}
