/*
 * XAML markup extension that yields whether the deployment type is a Microsoft Store install.
 */
using System;
using System.Windows.Markup;
using QuareFen.Windows;

namespace MiraLor.Utils.UWP;
public class MicrosoftStoreChecker : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return DeploymentTypeDetector.DeploymentType.IsMicrosoftStore();
    }
}
