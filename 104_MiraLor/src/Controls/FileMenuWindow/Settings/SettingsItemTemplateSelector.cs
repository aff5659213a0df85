/*
 * Picks the XAML template for each settings list entry by view-model type, looking the template up
 * by key from the container's resources. Separators get one template, and every other settings
 * entry gets the image-button template.
 */
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.FileMenuWindow.Settings
{
    public class SettingsItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (container is FrameworkElement fe)
            {
                switch (item)
                {
                    // This case must stay ahead of the next one, because SeparatorViewModel
                    // derives from SettingsViewModelBase and would otherwise get the button
                    // template.
                    case SeparatorViewModel _:
                        return fe.FindResource("SeparatorTemplate") as DataTemplate;

                    case SettingsViewModelBase _:
                        return fe.FindResource("ImageButtonTemplate") as DataTemplate;

                    default:
                        throw new NotSupportedException("ViewModel is not supported!");
                }
            }

            // Reached whenever the container is not a FrameworkElement, including when it is null.
            throw new Exception("Container is null!");
        }
    }
}
