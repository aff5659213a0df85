/*
 * Save-as filter control that exposes the file name, the save command, the list of file types, the
 * selected type and an invalid-symbol flag as dependency properties. A host sets or binds these
 * properties, and the markup reads them. The class has no logic of its own beyond loading its
 * markup.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;

namespace MiraLor;

/// <summary>
/// Interaction logic for SaveAsFilterUserControl.xaml
/// </summary>
public partial class SaveAsFilterUserControl
{
    #region DependencyProperty

    /// <summary>
    /// None of these properties is registered with metadata, so reference-type properties default
    /// to null, the flag defaults to false, and a binding that gives no Mode is one-way by default
    /// rather than two-way.
    /// </summary>
    public static readonly DependencyProperty FileNameProperty =
        DependencyProperty.Register("FileName", typeof(string), typeof(SaveAsFilterUserControl));

    public static readonly DependencyProperty SaveCommandProperty =
        DependencyProperty.Register("SaveCommand", typeof(ICommand), typeof(SaveAsFilterUserControl));

    public static readonly DependencyProperty FileTypesProperty =
        DependencyProperty.Register("FileTypes", typeof(ObservableCollection<FileType>), typeof(SaveAsFilterUserControl));

    public static readonly DependencyProperty SelectedFileTypeProperty =
        DependencyProperty.Register("SelectedFileType", typeof(FileType), typeof(SaveAsFilterUserControl));

    /// <summary>
    /// Nothing in this class sets this flag; its value comes only from whatever sets or binds it
    /// from outside.
    /// </summary>
    public static readonly DependencyProperty FileNameContainsInvalidSymbolsProperty = DependencyProperty.Register("FileNameContainsInvalidSymbols", typeof(bool), typeof(SaveAsFilterUserControl));
    
    #endregion

    #region CLR

    public string FileName
    {
        get => (string)GetValue(FileNameProperty);
        set => SetValue(FileNameProperty, value);
    }

    public ICommand SaveCommand
    {
        get { return (ICommand)GetValue(SaveCommandProperty); }
        set { SetValue(SaveCommandProperty, value); }
    }

    public ObservableCollection<FileType> FileTypes
    {
        get => (ObservableCollection<FileType>)GetValue(FileTypesProperty);
        set => SetValue(FileTypesProperty, value);
    }

    /// <summary>
    /// Null until a host sets or binds it, even when FileTypes holds items.
    /// </summary>
    public FileType SelectedFileType
    {
        get => (FileType)GetValue(SelectedFileTypeProperty);
        set => SetValue(SelectedFileTypeProperty, value);
    }

    public bool FileNameContainsInvalidSymbols
    {
        get => (bool)GetValue(FileNameContainsInvalidSymbolsProperty);
        set => SetValue(FileNameContainsInvalidSymbolsProperty, value);
    }

    #endregion

    #region Constructor

    public SaveAsFilterUserControl()
    {
        InitializeComponent();
    }

    #endregion
}
