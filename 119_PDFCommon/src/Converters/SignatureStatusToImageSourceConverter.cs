/*
 * Maps a signature status to one of four icons loaded as PNG by name. LoadImage is public and
 * static, so it can be called without a converter instance; Convert passes a Signature's status to
 * it, and any value that isn't a Signature, null included, gets the unsigned icon.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using MiraLor;
using MiraLor.Utils;
using PDF;


namespace PDFCommon.Converters
{
    public class SignatureStatusToImageSourceConverter : IValueConverter
    {
        public static readonly string ValidSignatureIconName = "ValidSignature";
        public static readonly string InvalidSignatureIconName = "InvalidSignature";
        public static readonly string UnsignedSignatureIconName = "UnsignedSignatureField";
        public static readonly string UnknownSignatureIconName = "UnknownSignature";

        public static BitmapImage LoadImage(SignatureStatus status)
        {
            // Only Valid, NotValid and NotSigned have their own icon; any other status, such as
            // NotVerified, falls through to the unknown icon.
            switch (status)
            {
                case SignatureStatus.Valid:
                    return DpiAwareImageTools.LoadImage(ValidSignatureIconName, "png");
                case SignatureStatus.NotValid:
                    return DpiAwareImageTools.LoadImage(InvalidSignatureIconName, "png");
                case SignatureStatus.NotSigned:
                    return DpiAwareImageTools.LoadImage(UnsignedSignatureIconName, "png");
            }

            return DpiAwareImageTools.LoadImage(UnknownSignatureIconName, "png");
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Signature signature))
            {
                return DpiAwareImageTools.LoadImage(UnsignedSignatureIconName, "png");
            }

            return LoadImage(signature.Status);
        }

        /// <summary>
        /// Throws, so bindings that use this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
