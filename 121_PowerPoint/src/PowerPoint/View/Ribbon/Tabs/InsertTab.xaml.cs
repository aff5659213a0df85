using MiraLor.Controls;
using MiraLor.Controls.Ribbon;
using Telerik.Windows.Controls;
using DocumentLibrary;
using System.Collections.Generic;
using MiraLor;

namespace PowerPoint.View.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for InsertTab.xaml
    /// </summary>
    public partial class InsertTab : OfficeRadRibbonTab
    {
        public InsertTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only events with a shape type are forwarded. They are always re-sent as not immediate,
        /// so the shape is inserted later, not at once.
        /// </summary>
        private void InsertShape_SelectionChanged(object sender, InsertAutoShapeEventArgs arg)
        {
            if (this.DataContext is PowerPointViewModel viewModel)
            {
                var shapeType = arg?.ShapeType;
                if (shapeType.HasValue)
                {
                    viewModel.OnInsertAutoShape(new InsertAutoShapeEventArgs(shapeType.GetValueOrDefault(), false));
                }
            }
        }
    }
}
