using System.Windows;

namespace QuareFen.Wpf.Controls;
/// <summary>
/// Represents a control to have his content loaded at runtime with DataTemplate.
/// </summary>
public interface ILazyLoadableControl
{
    /// <summary>
    /// Gets or sets the <seealso cref="DataTemplate"/> to be used for <seealso cref="System.Windows.Controls.ContentControl.Content"/>.
    /// </summary>
    public DataTemplate DeferredContent { get; set; }
}
