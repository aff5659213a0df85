/*
 * Maps a nested XML drawing description onto objects. Each content object carries a name, a
 * bounding box, a matrix, styling values, its own paths and child content objects, so the tree can
 * be any depth. Styling values live in a "value" attribute through the generic wrapper, and the
 * hex subtype turns that text into a color or an opacity.
 */
using System;
using System.Collections.Generic;

namespace PDFCommon.Stamps.Data
{
    [Serializable]
    public class ContentObject
    {
        [System.Xml.Serialization.XmlAttribute("name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlElement("bounding-box", typeof(BoundingBox))]
        public BoundingBox BoundingBox { get; set; }

        [System.Xml.Serialization.XmlElement("matrix", typeof(DrawingMatrix))]
        public DrawingMatrix Matrix { get; set; }

        [System.Xml.Serialization.XmlElement("opacity")]
        public ContentObjectHexProperty Opacity { get; set; }

        [System.Xml.Serialization.XmlElement("stroke-color")]
        public ContentObjectHexProperty StrokeColor { get; set; }

        /// <summary>
        /// XmlSerializer skips this element while FillColor equals its default of null.
        /// </summary>
        [System.Xml.Serialization.XmlElement("fill-color")]
        [System.ComponentModel.DefaultValue(null)]
        public ContentObjectHexProperty FillColor { get; set; }

        [System.Xml.Serialization.XmlElement("line-width")]
        public ContentObjectProperty<double> LineWidth { get; set; }

        [System.Xml.Serialization.XmlElement("fill-rule")]
        public ContentObjectProperty<string> FillRule { get; set; }


        [System.Xml.Serialization.XmlElement("path", typeof(DrawingPath))]
        public List<DrawingPath> DrawingPaths { get; set; }

        [System.Xml.Serialization.XmlElement("content-object", typeof(ContentObject))]
        public List<ContentObject> ContentObjects { get; set; }
    }

    [Serializable]
    public class ContentObjectHexProperty : ContentObjectProperty<string>
    {
        [System.Xml.Serialization.XmlIgnore]
        public UInt32 UIntValue
        {
            get 
            {
                // Parses Value in base 16; Convert accepts an optional "0x" prefix, so
                // "0x00FF8000" and "FF8000" give the same number.
                return Convert.ToUInt32(this.Value, 16);
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public System.Windows.Media.Color AsRgbColor
        {
            get 
            {
                // Only the low three bytes are used: "0x00FF8000" gives R 255, G 128, B 0.
                var rgb = this.UIntValue;
                return System.Windows.Media.Color.FromRgb(
                    (byte)((rgb & 0xFF0000) >> 16), 
                    (byte)((rgb & 0xFF00) >> 8), 
                    (byte)((rgb & 0xFF)));
            }

            set
            {
                // Writes "0x00" followed by two hex digits each for red, green and blue; the
                // color's alpha is not kept.
                this.Value = String.Format("0x00{0:X2}{1:X2}{2:X2}", value.R, value.G, value.B);
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public double AsOpacityValue
        {
            get 
            {
                var uintVal = this.UIntValue;
                // Values above 255 are clamped to 255 and then scaled to 0..1: "0x80" becomes
                // 128/255, about 0.502.
                byte cappedOpacity = uintVal > 255 ? (byte)255 : (byte)uintVal;
                return cappedOpacity == 0 ? 0 : (double)cappedOpacity / (double)255; 
            }

            set
            {
                // Adding .5 rounds to the nearest step before the byte cast: 0.5 gives 128,
                // written as "0x80".
                this.Value = String.Format("0x{0:X2}", (byte)((value * (double)255) + .5));
            }
        }
    }

    [Serializable]
    public class ContentObjectProperty<T>
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create the wrapper while reading.
        /// </summary>
        public ContentObjectProperty()
        {

        }

        public ContentObjectProperty(T value)
        {
            Value = value;
        }

        [System.Xml.Serialization.XmlAttribute("value")]
        public T Value { get; set; }
    }
}
