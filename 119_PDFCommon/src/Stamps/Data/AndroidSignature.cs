/*
 * Describes one signature record as JSON: a sequence number, a Guid, a long value, content type
 * and body strings, two corner points, a user unit, a rotation and a document type. Each property
 * is written under a one-letter key from "a" to "j". Those keys, not the property names, form the
 * JSON shape, so changing a PropertyName stops earlier JSON from filling that property.
 */
using System;

namespace PDFCommon.Stamps.Data
{
    [Serializable]
    public class AndroidSignature
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "a")]
        public int SeqNumber { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "b")]
        public Guid Id { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "c")]
        public long CorruptedTimestamp { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "d")]
        public string ContentType { get; set; }

        /// <summary>
        /// The two corners use PathPoint, whose JSON carries only x and y.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "e")]
        public PathPoint LowerLeft { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "f")]
        public PathPoint UpperRight { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "g")]
        public double UserUnit { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "h")]
        public int Rotation { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "i")]
        public string DocType { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "j")]
        public string ContentBody { get; set; }
    }
}
