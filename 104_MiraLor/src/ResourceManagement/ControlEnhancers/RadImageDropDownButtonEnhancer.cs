/*
 * Fills a RadImageDropDownButton from its ribbon descriptor. The base class looks up the
 * descriptor and calls these hooks. Only the image and the automation id are applied here; title
 * and command are left alone.
 */
using MiraLor.ResourceManagement.ControlWrappers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
    internal class RadImageDropDownButtonEnhancer : RadRibbonControlEnhancerBase
    {
        internal override bool IsSuitable(DependencyObject control, string controlId)
        {
            return control is RadImageDropDownButton;
        }

        protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            RadImageDropDownButton dropDownButton = control as RadImageDropDownButton;
            Image image = new Image();
            image.BeginInit();
            // The icon size picks the bitmap. Large uses LargeImage, and every other size,
            // including Medium, falls back to SmallImage. The new Image then replaces whatever
            // Content the button had.
            if ((Telerik.Windows.Controls.RibbonView.ButtonSize)control.GetValue(RibbonControl.IconSizeProperty) == Telerik.Windows.Controls.RibbonView.ButtonSize.Large)
            {
                image.Source = descriptor.LargeImage;
            }
            else
            {
                image.Source = descriptor.SmallImage;
            }
            image.EndInit();
            dropDownButton.Content = image;
        }

        /// <summary>
        /// Left empty, so the button keeps whatever text it already has.
        /// </summary>
        protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
        {
        }

        protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
        {
        }

        protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            SetAutomatonId(control, descriptor.ButtonAutomationId);
        }
    }
}
