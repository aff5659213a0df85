using MiraLor.Controls;
using MiraLor.Controls.Ribbon;
using Telerik.Windows.Controls;
using DocumentLibrary;
using System.Collections.Generic;
using MiraLor;
using System;
using System.Windows;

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
        /// After a shape is inserted on the slide, the gallery's selection is cleared (as Home's gallery's), so the same
        /// shape can be picked again.
        /// </summary>
        private void InsertTab_Loaded(object sender, RoutedEventArgs e)
        {
            Slide slideInstance = (Application.Current.MainWindow as PPTWindow)?.PPTViewer?.SlideRulerWrapper?.SlideInstance;
            if (slideInstance != null)
            {
                slideInstance.ShapeInserted -= SlideInstance_ShapeInserted;
                slideInstance.ShapeInserted += SlideInstance_ShapeInserted;
            }
        }

        private void SlideInstance_ShapeInserted(object sender, EventArgs e)
        {
            this.ShapesGallery.SelectedItem = null;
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
