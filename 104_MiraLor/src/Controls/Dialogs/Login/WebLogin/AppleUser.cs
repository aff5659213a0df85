/*
 * Plain data classes that Newtonsoft.Json fills from a JSON object whose "name" property holds
 * "firstName" and "lastName" strings.
 */
using System;

namespace MiraLor.Controls.Dialogs.Login.WebLogin
{
    [Serializable]
    public class AppleUser
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "name")]
        public AppleUserName Name { get; set; }
    }

    [Serializable]
    public class AppleUserName
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "firstName")]
        public string FirstName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "lastName")]
        public string LastName { get; set; }
    }
}
