/*
 * Maps the JSON profile of a file's owner (name, id, email, phone and photo URL), all as strings;
 * FileDetails holds it under "ownerProfile".
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    public class OwnerProfile
    {
        [JsonProperty(PropertyName = "name")]
        public String Name { get; set; }

        [JsonProperty(PropertyName = "id")]
        public String Id { get; set; }

        [JsonProperty(PropertyName = "email")]
        public String Email { get; set; }

        [JsonProperty(PropertyName = "phone")]
        public String Phone { get; set; }

        [JsonProperty(PropertyName = "photoUrl")]
        public String PhotoUrl { get; set; }
    }
}
