using System.Linq;
using System.Xml.Linq;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace AutoUpdate.Notifications
{
    /// <summary>
    /// Builds the toast of the given details: the title and the content as its two lines, the logo
    /// and the image when given, one button an action, and the arguments of a tap on its body.
    /// </summary>
    public class ToastNotificationCreator
    {
        public ToastNotification Create(ToastNotificationDetails details)
        {
            var binding = new XElement("binding", new XAttribute("template", "ToastGeneric"),
                new XElement("text", details.Title),
                new XElement("text", details.Content));
            if (!string.IsNullOrEmpty(details.Logo))
            {
                binding.Add(new XElement("image", new XAttribute("placement", "appLogoOverride"), new XAttribute("src", details.Logo)));
            }

            if (!string.IsNullOrEmpty(details.Image))
            {
                binding.Add(new XElement("image", new XAttribute("src", details.Image)));
            }

            var toast = new XElement("toast", new XElement("visual", binding));
            if (details.NotificationTapArgs != null)
            {
                toast.SetAttributeValue("launch", details.NotificationTapArgs);
            }

            if (details.ToastActions?.Any() == true)
            {
                toast.Add(new XElement("actions", details.ToastActions.Select(action => new XElement("action",
                    new XAttribute("content", action.Content ?? string.Empty),
                    new XAttribute("arguments", action.Arguments ?? string.Empty),
                    new XAttribute("activationType", action.ActivationType.ToString().ToLowerInvariant())))));
            }

            var content = new XmlDocument();
            content.LoadXml(toast.ToString(SaveOptions.DisableFormatting));
            return new ToastNotification(content);
        }
    }
}
