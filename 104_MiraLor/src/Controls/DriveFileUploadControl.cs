/*
 * Declares a control with no logic of its own that holds upload state for its template to bind to:
 * a message, a saving flag, the file name split into base name and extension, and a user name and
 * alias. Each CLR property only forwards to GetValue and SetValue on its registered dependency
 * property, so bindings, styles and code all read and write the same stored value.
 */
using System.Windows;
using System.Windows.Controls;

#nullable disable
namespace MiraLor.Controls;

public class DriveFileUploadControl : Control
{
    /// <summary>
    /// Registered without metadata, so the message is null until a binding or setter supplies text.
    /// </summary>
    public static readonly DependencyProperty UploadMessageProperty =
        DependencyProperty.Register(nameof (UploadMessage), typeof (string), typeof (DriveFileUploadControl));
    /// <summary>
    /// Defaults to false until a setter or binding reports that a save is in progress.
    /// </summary>
    public static readonly DependencyProperty IsSavingProperty =
        DependencyProperty.Register(nameof (IsSaving), typeof (bool), typeof (DriveFileUploadControl), new PropertyMetadata(false));
    /// <summary>
    /// Holds only the name part; the extension has its own property, so a caller with a full name
    /// must split it before setting both.
    /// </summary>
    public static readonly DependencyProperty FileNameWithoutExtensionProperty = 
        DependencyProperty.Register(nameof (FileNameWithoutExtension), typeof (string), typeof (DriveFileUploadControl));
    public static readonly DependencyProperty FileExtensionProperty = 
        DependencyProperty.Register(nameof (FileExtension), typeof (string), typeof (DriveFileUploadControl), new PropertyMetadata(FileExtensionProperty));
    /// <summary>
    /// User name and alias, like the other strings here, default to null.
    /// </summary>
    public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register(nameof (UserName), typeof (string), typeof (DriveFileUploadControl));
    public static readonly DependencyProperty UserAliasProperty = DependencyProperty.Register(nameof (UserAlias), typeof (string), typeof (DriveFileUploadControl));

    public string UploadMessage
    {
        get => (string) this.GetValue(DriveFileUploadControl.UploadMessageProperty);
        set => this.SetValue(DriveFileUploadControl.UploadMessageProperty, value);
    }

    public bool IsSaving
    {
        get => (bool) this.GetValue(DriveFileUploadControl.IsSavingProperty);
        set => this.SetValue(DriveFileUploadControl.IsSavingProperty, value);
    }

    public string FileNameWithoutExtension
    {
        get => (string) this.GetValue(DriveFileUploadControl.FileNameWithoutExtensionProperty);
        set => this.SetValue(DriveFileUploadControl.FileNameWithoutExtensionProperty, value);
    }

    public string FileExtension
    {
        get => (string) this.GetValue(DriveFileUploadControl.FileExtensionProperty);
        set => this.SetValue(DriveFileUploadControl.FileExtensionProperty, value);
    }

    public string UserName
    {
        get => (string) this.GetValue(DriveFileUploadControl.UserNameProperty);
        set => this.SetValue(DriveFileUploadControl.UserNameProperty, value);
    }

    public string UserAlias
    {
        get => (string) this.GetValue(DriveFileUploadControl.UserAliasProperty);
        set => this.SetValue(DriveFileUploadControl.UserAliasProperty, value);
    }
}
