/*
 * JSON shape of a store in-app entry, with JSON keys spelled exactly like the property names.
 * Booleans missing from the payload stay false.
 */
using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.TagManager.StoreInApp;

[Serializable]
public class MicrosoftStoreInAppDataJson
{
    [JsonPropertyName("Type")]
    public string Type { get; set; }

    [JsonPropertyName("InApp")]
    public string InApp { get; set; }

    [JsonPropertyName("IsHighlighted")]
    public bool IsHighlighted { get; set; }

    [JsonPropertyName("IsSelected")]
    public bool IsSelected { get; set; }
}
