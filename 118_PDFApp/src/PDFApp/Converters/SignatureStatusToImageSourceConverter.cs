/*
 * Chooses the icon for a signature field from its signature's status. A missing signature shows
 * the unsigned icon, and a known status shows its own icon. Any other status shows the unknown
 * icon and fails an assertion in debug builds. The static LoadImage can also be called on its own
 * to get an icon for a status.
 */
using System;
using System.Diagnostics;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using MiraLor;
using PDF;

namespace PDFApp.Converters
{
  public class SignatureStatusToImageSourceConverter : IValueConverter
  {
    /// <summary>
    /// The icon names are public so other code can refer to the same images.
    /// </summary>
    public static readonly string ValidSignatureIconName = "ValidSignature";
    public static readonly string InvalidSignatureIconName = "InvalidSignature";
    public static readonly string UnsignedSignatureIconName = "UnsignedSignatureField";
    public static readonly string UnknownSignatureIconName = "UnknownSignature";

    public static BitmapImage LoadImage(SignatureStatus status)
    {
      switch (status)
      {
        case SignatureStatus.Valid:
          return DpiAwareImageTools.LoadImage(ValidSignatureIconName, "png");
        case SignatureStatus.Invalid:
          return DpiAwareImageTools.LoadImage(InvalidSignatureIconName, "png");
        case SignatureStatus.Unsigned:
          return DpiAwareImageTools.LoadImage(UnsignedSignatureIconName, "png");
        default:
          // Breaks into the debugger on a status with no case above. Release builds skip this and
          // show the unknown icon.
          Debug.Assert(false);
          return DpiAwareImageTools.LoadImage(UnknownSignatureIconName, "png");
      }
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Any value that is not a Signature, including null, counts as an unsigned field.
      Signature sig = value as Signature;
      if (sig == null)
      {
        // Unsigned signature field
        return DpiAwareImageTools.LoadImage(UnsignedSignatureIconName, "png");
      }

      return LoadImage(sig.Status);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
