// Stand-in for Microsoft.Toolkit.Uwp.Notifications: the toast content that the suite builds,
// written out as toast XML, and the notifier of the desktop program.
using System.Collections.Generic;
using System.Xml.Linq;
using Windows.UI.Notifications;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public class ToastContent
    {
        /// <summary>
        /// Handed back to the program when the user clicks the toast.
        /// </summary>
        public string Launch { get; set; }

        public ToastVisual Visual { get; set; }

        /// <summary>
        /// The toast as XML: toast (launch) / visual / binding (ToastGeneric) with the app logo
        /// image and one text element a line.
        /// </summary>
        public string GetContent()
        {
            var binding = new XElement("binding", new XAttribute("template", "ToastGeneric"));
            ToastBindingGeneric generic = Visual?.BindingGeneric;
            if (generic?.AppLogoOverride?.Source != null)
            {
                binding.Add(new XElement("image", new XAttribute("placement", "appLogoOverride"), new XAttribute("src", generic.AppLogoOverride.Source)));
            }

            foreach (AdaptiveText text in generic?.Children ?? new List<AdaptiveText>())
            {
                binding.Add(new XElement("text", text.Text ?? string.Empty));
            }

            var toast = new XElement("toast", new XElement("visual", binding));
            if (Launch != null)
            {
                toast.SetAttributeValue("launch", Launch);
            }

            return toast.ToString(SaveOptions.DisableFormatting);
        }
    }

    public class ToastVisual
    {
        public ToastBindingGeneric BindingGeneric { get; set; }
    }

    public class ToastBindingGeneric
    {
        public ToastGenericAppLogo AppLogoOverride { get; set; }

        public IList<AdaptiveText> Children { get; } = new List<AdaptiveText>();
    }

    public class ToastGenericAppLogo
    {
        public string Source { get; set; }
    }

    public class AdaptiveText
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// How a toast's button hands its arguments back: to the program in front, in the background, or as a link.
    /// </summary>
    public enum ToastActivationType
    {
        Foreground,
        Background,
        Protocol,
    }

    public static class DesktopNotificationManagerCompat
    {
        private static readonly ToastNotifier notifier = new ToastNotifier();

        public static ToastNotifier CreateToastNotifier() => notifier;

        /// <summary>
        /// Registers the program's application id and its toast activator (a COM class) with the operating
        /// system, which is not rebuilt here: nothing is recorded.
        /// </summary>
        public static void RegisterAumidAndComServer<T>(string aumid)
        {
        }

        /// <summary>
        /// Lets the operating system start the activator when a toast is clicked; not rebuilt here.
        /// </summary>
        public static void RegisterActivator<T>()
        {
        }
    }
}
