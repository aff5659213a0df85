using System.Windows;
using System.Windows.Shapes;
using System.Diagnostics.CodeAnalysis;

namespace MiraLor.Controls.Collaboration
{
  /// <summary>
  /// Attached property that gives a Shape its Fill, or a Border its Background, from a per-user
  /// color resource picked by client ID.
  /// </summary>
  public static class ClientIdToShapeFill
  {
    public static readonly DependencyProperty ClientIdProperty =
            DependencyProperty.RegisterAttached("ClientId", typeof(int?), typeof(ClientIdToShapeFill),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, ClientIdChanged));

    public static void SetClientId(DependencyObject element, int? value)
    {
      element.SetValue(ClientIdProperty, value);
    }

    public static int? GetClientId(DependencyObject element)
    {
      return (int?)element.GetValue(ClientIdProperty);
    }

    private const string UserColorPrefix = "CollaborationUserColor";
    private const int NumUserColors = 10;

    private static void ClientIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // A null ID, or a cleared value, leaves the current fill untouched. A negative ID gives a
      // negative remainder, so -3 looks up CollaborationUserColor-3.
      if (e.NewValue is not int newValue)
        return;

      // User color resources are named CollaborationUserColor*, where * is an index 0-9.
      // The client ID is mapped to that index by using the modulo 10 operator,
      // and the resource name is composed by concatenating the index to the "CollaborationUserColor" prefix.
      // As an example, a user with client id 11 would have the 
      // same color as user with client id 21, since 11 % 10 == 21 % 10 == 1.
      string userColorResourceName = UserColorPrefix + newValue % NumUserColors;

      // SetResourceReference keeps the brush linked to the resource, so a theme change recolors
      // existing cursors. Elements other than Shape or Border are ignored.
      if (d is Shape shape)
        shape.SetResourceReference(Shape.FillProperty, userColorResourceName);
      else if (d is System.Windows.Controls.Border border)
        border.SetResourceReference(System.Windows.Controls.Border.BackgroundProperty, userColorResourceName);
    }
  }

}
