/*
 * Holds a box as four edge coordinates written as XML attributes, plus a width and height computed
 * from them and left out of the XML.
 */
using System;

namespace PDFCommon.Stamps.Data
{
    [Serializable]
    public class BoundingBox
    {
        #region serizalizable attributes
        [System.Xml.Serialization.XmlAttribute(AttributeName = "left")]
        public double Left { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "right")]
        public double Right { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "top")]
        public double Top { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "bottom")]
        public double Bottom { get; set; }
        #endregion

        #region canculated properties
        [System.Xml.Serialization.XmlIgnore]
        public double Width
        {
            get { return Right - Left; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public double Height
        {
            // Top minus Bottom, so y grows upward: Top 100 and Bottom 20 give 80. Swapped edges
            // give a negative value, as Right below Left does for Width.
            get { return Top - Bottom; }
        }
        #endregion
    }
}
