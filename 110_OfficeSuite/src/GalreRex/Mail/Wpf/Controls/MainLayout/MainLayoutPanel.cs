/*
 * Hosts the mail window's main parts and hands all measuring and arranging to one of two layout
 * objects, chosen by MainLayoutType. Each layout object is built once, on Initialized, from the
 * panel and its own definition collection, so children and definitions must be in place by then;
 * until then CurrentLayout is null. A MainLayoutType change triggers a new measure pass, which
 * goes to the other layout. Both definition collections are reported as logical children alongside
 * Children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GalreRex.Organizer.Common.Enums;

namespace GalreRex.Mail.Wpf.Controls.MainLayout
{
    public class MainLayoutPanel : Panel
    {
        /// <summary>
        /// AffectsMeasure makes a change re-measure the panel, so the switch to the other layout
        /// takes effect at once.
        /// </summary>
        public static readonly DependencyProperty MainLayoutTypeProperty = DependencyProperty.Register("MainLayoutType",
            typeof(MainLayoutType), typeof(MainLayoutPanel),
            new FrameworkPropertyMetadata(MainLayoutType.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        private VerticalLayout VerticalLayout;
        private HorizontalLayout HorizontalLayout;

        private LayoutPartDefinitionCollection horizontalLayoutPartDefinitions;

        public LayoutPartDefinitionCollection HorizontalLayoutPartDefinitions
        {
            get
            {
                // Created on first access and then reused; this same instance is handed to
                // HorizontalLayout in MainLayoutPanel_Initialized.
                if (horizontalLayoutPartDefinitions == null)
                {
                    horizontalLayoutPartDefinitions = new LayoutPartDefinitionCollection(this);
                }

                return horizontalLayoutPartDefinitions;
            }
        }

        private LayoutPartDefinitionCollection verticalLayoutPartDefinitions;

        public LayoutPartDefinitionCollection VerticalLayoutPartDefinitions
        {
            get
            {
                if (verticalLayoutPartDefinitions == null)
                {
                    verticalLayoutPartDefinitions = new LayoutPartDefinitionCollection(this);
                }

                return verticalLayoutPartDefinitions;
            }
        }

        public MainLayoutPanel()
        {
            Initialized += MainLayoutPanel_Initialized;
        }

        private void MainLayoutPanel_Initialized(object sender, EventArgs e)
        {
            // VerticalLayout's constructor reads the tagged thumbs from Children, so this must run
            // after the children are added.
            VerticalLayout = new VerticalLayout(this, VerticalLayoutPartDefinitions);
            HorizontalLayout = new HorizontalLayout(this, HorizontalLayoutPartDefinitions);
        }

        public MainLayoutType MainLayoutType
        {
            get { return (MainLayoutType)GetValue(MainLayoutTypeProperty); }
            set { SetValue(MainLayoutTypeProperty, value); }
        }

        private LayoutBase CurrentLayout
        {
            // Any value other than Horizontal selects the vertical layout.
            get { return MainLayoutType == MainLayoutType.Horizontal ? (LayoutBase)HorizontalLayout : VerticalLayout; }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return CurrentLayout.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return CurrentLayout.ArrangeOverride(finalSize);
        }

        internal void AddLogicalChildInternal(object child)
        {
            // Exposes the protected AddLogicalChild to other types in the assembly.
            AddLogicalChild(child);
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                // Visual children come first, then the horizontal and then the vertical
                // definitions, so both definition sets stay in the logical tree whichever layout
                // is active.
                foreach (var child in Children)
                {
                    yield return child;
                }

                foreach (LayoutPartDefinition definition in HorizontalLayoutPartDefinitions)
                {
                    yield return definition;
                }

                foreach (LayoutPartDefinition definition in VerticalLayoutPartDefinitions)
                {
                    yield return definition;
                }
            }
        }
    }
}
