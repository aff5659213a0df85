/*
 * Maps a login response: the token, account id, token lifetime in milliseconds, profile and
 * verified flag.
 */
using Newtonsoft.Json;
using System;
using System.Web;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    public class LoginData
    {
        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "accountId")]
        public string AccountId { get; set; }

        [JsonProperty(PropertyName = "expiresInMs")]
        public long TokenExpiresInMs { get; set; }

        /// <summary>
        /// Recomputed on each read from the current local time, not from when the response arrived;
        /// with TokenExpiresInMs = 60000, a read at 10:00:00 gives 10:01:00 and a read one minute
        /// later gives 10:02:00.
        /// </summary>
        public DateTime TokenExpires
        {
            get { return DateTime.Now.AddMilliseconds(TokenExpiresInMs); }
        }

        [JsonProperty(PropertyName = "profile")]
        public Profile Profile { get; set; }

        [JsonProperty(PropertyName = "verified")]
        public bool Verified { get; set; }
    }
}
