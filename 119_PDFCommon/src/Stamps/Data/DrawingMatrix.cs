/*
 * Six numeric coefficients, a to f, stored on a content object. Each is written as an XML
 * attribute named exactly like its property, so these lower-case names are part of the XML format.
 */
using System;

namespace PDFCommon.Stamps.Data
{
    [Serializable]
    public class DrawingMatrix
    {
        [System.Xml.Serialization.XmlAttribute]
        public double a { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public double b { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public double c { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public double d { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public double e { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public double f { get; set; }
    }
}
