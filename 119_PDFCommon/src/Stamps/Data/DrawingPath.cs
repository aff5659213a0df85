/*
 * A path is an ordered list of points, each written as a "point" element.
 */
using System;
using System.Collections.Generic;

namespace PDFCommon.Stamps.Data
{
    [Serializable]
    public class DrawingPath
    {
        [System.Xml.Serialization.XmlElement("point", typeof(PathPoint))]
        public List<PathPoint> Points { get; set; }
    }
}
