using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs;

/// <summary>
/// Exposes title, subtitle, width and image values for the control's template to bind to.
/// </summary>
public class UpgradeControl : ContentControl
{
  /// <summary>
  /// Defaults to an empty string rather than null.
  /// </summary>
  public static readonly DependencyProperty SubTitleProperty =
      DependencyProperty.Register("SubTitle", typeof(string), typeof(UpgradeControl), new PropertyMetadata(string.Empty));

  /// <summary>
  /// Gets or sets the subtitle displayed beneath the Title.
  /// </summary>
  public string SubTitle
  {
    get { return (string)GetValue(SubTitleProperty); }
    set { SetValue(SubTitleProperty, value); }
  }

  public static readonly DependencyProperty TitleProperty =
    DependencyProperty.Register("Title", typeof(string), typeof(UpgradeControl), new PropertyMetadata(string.Empty));

  /// <summary>
  /// Gets or sets the string displayed as the bundle title.
  /// </summary>
  public string Title
  {
    get { return (string)GetValue(TitleProperty); }
    set { SetValue(TitleProperty, value); }
  }

  /// <summary>
  /// Defaults to double.NaN rather than a fixed width.
  /// </summary>
  public static readonly DependencyProperty TitleMaxWidthProperty =
    DependencyProperty.Register("TitleMaxWidth", typeof(double), typeof(UpgradeControl), new PropertyMetadata(double.NaN));

  /// <summary>
  /// Gets or sets the maximum allowed title width.
  /// </summary>
  public double TitleMaxWidth
  {
    get { return (double)GetValue(TitleMaxWidthProperty); }
    set { SetValue(TitleMaxWidthProperty, value); }
  }

  /// <summary>
  /// Holds a key string, empty by default.
  /// </summary>
  public static readonly DependencyProperty CornerImageKeyProperty =
    DependencyProperty.Register("CornerImageKey", typeof(string), typeof(UpgradeControl), new PropertyMetadata(string.Empty));

  public string CornerImageKey
  {
    get { return (string)GetValue(CornerImageKeyProperty); }
    set { SetValue(CornerImageKeyProperty, value); }
  }
}
