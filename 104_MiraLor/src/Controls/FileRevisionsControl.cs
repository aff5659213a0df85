/*
 * Declares a content control that adds a title, a file name and a busy flag as dependency
 * properties for its template; its CLR properties only forward to GetValue and SetValue, and it
 * adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

#nullable disable
namespace MiraLor.Controls;

public class FileRevisionsControl : ContentControl
{
    /// <summary>
    /// Defaults to the literal placeholder Title, so an unset title still shows text; FileName
    /// likewise starts as File Name.
    /// </summary>
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
        nameof (Title),
        typeof (string),
        typeof (FileRevisionsControl),
        new PropertyMetadata("Title"));
    public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register(
        nameof (FileName),
        typeof (string),
        typeof (FileRevisionsControl),
        new PropertyMetadata("File Name"));
    public static readonly DependencyProperty IsBusyProperty = 
        DependencyProperty.Register(nameof (IsBusy), typeof (bool), typeof (FileRevisionsControl), 
            new PropertyMetadata(false));

    public bool IsBusy
    {
        get => (bool) this.GetValue(FileRevisionsControl.IsBusyProperty);
        set => this.SetValue(FileRevisionsControl.IsBusyProperty, value);
    }

    public string FileName
    {
        get => (string) this.GetValue(FileRevisionsControl.FileNameProperty);
        set => this.SetValue(FileRevisionsControl.FileNameProperty, value);
    }

    public string Title
    {
        get => (string) this.GetValue(FileRevisionsControl.TitleProperty);
        set => this.SetValue(FileRevisionsControl.TitleProperty, value);
    }
}
