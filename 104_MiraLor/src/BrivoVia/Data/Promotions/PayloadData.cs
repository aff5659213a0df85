/*
 * Plain JSON model for the payload of a promotion message, mapping camel-case JSON keys to
 * properties through Newtonsoft attributes. It holds the web view and toast image URLs, the
 * notification title, text and action, and a view limit. It also carries the plan, version, build
 * number and visibility values. It has no logic; readers of a parsed promotion decide what each
 * value means.
 */
using System;
using Newtonsoft.Json;

namespace MiraLor.BrivoVia.Data.Promotions
{
    [Serializable]
    public class PayloadData
    {
        [JsonProperty(PropertyName = "webViewUrl")]
        public string WebViewUrl { get; set; }

        [JsonProperty(PropertyName = "notificationActionText")]
        public string ActionText { get; set; }

        [JsonProperty(PropertyName = "notificationActionUrl")]
        public string ActionUrl { get; set; }

        /// <summary>
        /// Nullable, so a payload without this key stays null rather than 0 and can be told apart
        /// from an explicit limit.
        /// </summary>
        [JsonProperty(PropertyName = "maxCountOfViews")]
        public int? MaxCountOfViews { get; set; }

        /// <summary>
        /// Left false when the key is absent from the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "displayInNotificationPanel")]
        public bool DisplayInNotificationPanel { get; set; }

        [JsonProperty(PropertyName = "toastImageUrl")]
        public string ToastImageUrl { get; set; }

        [JsonProperty(PropertyName = "notificationTitle")]
        public string NotificationTitle { get; set; }

        [JsonProperty(PropertyName = "notificationContent")]
        public string NotificationContent { get; set; }

        [JsonProperty(PropertyName = "plan")]
        public string PromotionPlan { get; set; }

        [JsonProperty(PropertyName = "promotionVersion")]
        public string PromotionVersion { get; set; }

        [JsonProperty(PropertyName = "buildNumber")]
        public string BuildNumber { get; set; }

        [JsonProperty(PropertyName = "visibleIf")]
        public string VisibleIf { get; set; }
    }
}
