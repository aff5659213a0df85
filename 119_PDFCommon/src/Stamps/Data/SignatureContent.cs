/*
 * Root of the XML document: a "content-stream" element with a version number and the top-level
 * content objects.
 */
using System;
using System.Collections.Generic;

namespace PDFCommon.Stamps.Data
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot("content-stream")]
    public class SignatureContent
    {
        [System.Xml.Serialization.XmlAttribute("version")]
        public int Version { get; set; }

        [System.Xml.Serialization.XmlElement("content-object", typeof(ContentObject))]
        public List<ContentObject> ContentObjects { get; set; }
    }
}
