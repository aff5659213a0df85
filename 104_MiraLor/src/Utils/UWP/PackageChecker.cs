/*
 * XAML markup extension that yields whether the app is deployed as a package.
 */
using System;
using System.Windows.Markup;
using QuareFen.Windows;

namespace MiraLor.Utils.UWP;

public class PackageChecker : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return DeploymentTypeDetector.DeploymentType.IsPackage();
    }
}
