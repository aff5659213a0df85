/*
 * Declares a control whose only state is a user name and an alias, both string dependency
 * properties with a null default for its template to bind to; the CLR properties just forward to
 * GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

#nullable disable
namespace MiraLor.Controls;

public class DriveLocation : Control
{
    public static readonly DependencyProperty UserNameProperty = 
        DependencyProperty.Register(nameof (UserName), typeof (string), typeof (DriveLocation));
    public static readonly DependencyProperty UserAliasProperty = 
        DependencyProperty.Register(nameof (UserAlias), typeof (string), typeof (DriveLocation));

    public string UserName
    {
        get => (string) this.GetValue(DriveLocation.UserNameProperty);
        set => this.SetValue(DriveLocation.UserNameProperty, value);
    }

    public string UserAlias
    {
        get => (string) this.GetValue(DriveLocation.UserAliasProperty);
        set => this.SetValue(DriveLocation.UserAliasProperty, value);
    }
}
