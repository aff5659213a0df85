/*
 * A single path point. x and y go to both XML and JSON, while the segment type appears only in
 * XML.
 */
using System;

namespace PDFCommon.Stamps.Data
{
    [Serializable]
    public class PathPoint
    {
        #region serizalizable attributes
        [System.Xml.Serialization.XmlAttribute(AttributeName = "x")]
        [Newtonsoft.Json.JsonProperty(PropertyName = "x")]
        public double X { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "y")]
        [Newtonsoft.Json.JsonProperty(PropertyName = "y")]
        public double Y { get; set; }

        /// <summary>
        /// XmlSerializer omits the type attribute while it equals the empty default.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "type")]
        [System.ComponentModel.DefaultValue("")]
        [Newtonsoft.Json.JsonIgnore]
        public string SegmentType { get; set; }
        #endregion
    }
}
