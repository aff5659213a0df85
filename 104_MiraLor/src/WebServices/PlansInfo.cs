/*
 * Pricing response root: plans keyed by in-app, plus currency; both keys must exist and be
 * non-null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MiraLor.WebServices
{
	[Serializable]
	public class PlansInfo
    {
		[JsonProperty(PropertyName = "plans", Required = Required.Always)]
		public Dictionary<string, Plan> Plans { get; set; }
        
        [JsonProperty(PropertyName="currency", Required=Required.Always)]
        public Currency Currency { get; set;}
    }
}
