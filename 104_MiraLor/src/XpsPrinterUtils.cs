/*
 * Reads and edits Print Schema XML for printers and print tickets. To list input bins, it first
 * resolves a printer queue by name, trying a direct lookup and then a scan of local and connected
 * queues. It then loads the queue's capabilities XML and turns the first non-empty group of bin
 * options into XmlValue records holding the option name, its prefix and its namespace URI. The
 * setters turn a PrintTicket into XML through PrintTicketToXml, change one option, and build a new
 * ticket from the saved XML. The duplex getter reads the same option back and falls back to
 * one-sided.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Xml;
using QuareFen.Logging;

namespace MiraLor
{ 
    // https://docs.microsoft.com/en-us/dotnet/framework/wpf/advanced/xps-printer-capabilities#how-to-view-printer-constraints
    public static class XpsPrinterUtils
    {
        private const string TAG = nameof(XpsPrinterUtils);

        private static readonly string NameAttribute = "name";
        
        /// <summary>
        /// These XPaths resolve only if the document root uses the psf prefix, because just the
        /// root's prefix is registered with the namespace manager; psk appears only inside
        /// attribute string literals and needs no registration.
        /// </summary>
        private static readonly string XmlDocumentBinNamesXpath = "//psf:Feature[@name='psk:DocumentInputBin']/psf:Option";
        private static readonly string XmlPageBinNamesXpath =     "//psf:Feature[@name='psk:PageInputBin']/psf:Option";
        private static readonly string XmlJobBinNamesXpath =      "//psf:Feature[@name='psk:JobInputBin']/psf:Option";

        private static readonly string XmlDocumentDuplexXpath =   "//psf:Feature[@name='psk:DocumentDuplex']/psf:Option";
    
        /// <summary>
        /// Order matters: GetXMLNamesForPath stops at the first expression that matches anything,
        /// so document-level bins win over page-level bins, which win over job-level bins.
        /// </summary>
        private static List<string> XmlBinNameXpaths { get; }     = new()
                                                                   {
                                                                       XmlDocumentBinNamesXpath,
                                                                       XmlPageBinNamesXpath,
                                                                       XmlJobBinNamesXpath
                                                                   };
        
        private static List<string> XmlDuplexingXpaths { get; }   = new()
                                                                   {
                                                                       XmlDocumentDuplexXpath,
                                                                   };

        /// <summary>
        /// binIndex is a position in the list from GetInputBinsXmlNames; an index outside that
        /// list, including a negative one, yields the type's default value.
        /// </summary>
        public static XmlValue GetInputBinXmlName(string printerName, int binIndex)
        {
            return GetInputBinsXmlNames(printerName).ElementAtOrDefault(binIndex);
        }
        
        public static IEnumerable<XmlValue> GetInputBinsXmlNames(
            string printerName) // the display name of the printer or UNC full name for NETWORK printers
        {
            using PrintServer ps = new LocalPrintServer();
            PrintQueue pq = null;
            try // first try regular queues (works also for connections it seems)
            {
                // GetPrintQueue throws PrintQueueException when the name cannot be resolved, which
                // sends control to the enumeration fallback.
                pq = ps.GetPrintQueue(printerName);
            }
            catch (PrintQueueException e)
            {
                Log.WriteRelease(TAG, $"Failed {nameof(ps.GetPrintQueue)}({nameof(printerName)}={printerName}). Exception: {e}");
                
                try // fallback: directly search the network queues
                {
                    using PrintQueueCollection queues = ps.GetPrintQueues(new[]
                                                 {
                                                     EnumeratedPrintQueueTypes.Local,
                                                     EnumeratedPrintQueueTypes.Connections
                                                 });
                    // The first queue whose Name or FullName matches is kept and every other
                    // enumerated queue is disposed at once, so only the kept queue stays open.
                    foreach (PrintQueue queue in queues)
                    {
                        if (pq == null && (queue.Name == printerName || queue.FullName == printerName))
                        {
                            pq = queue;
                        }
                        else
                        {
                            queue.Dispose();
                        }
                    }
                }
                catch (PrintQueueException e2)
                {
                    Log.WriteRelease(TAG,
                                     $"Failed {nameof(ps.GetPrintQueues)}(Local || Connections).First({nameof(printerName)}={printerName}). Exception: {e2}");
                }
            }
            
            // A null pq is allowed in a using statement. The capabilities XML is loaded and its
            // nodes are selected before GetXMLNamesForPath returns, so the deferred projection
            // still works after the queue is disposed.
            using (pq)
            {
                return pq == null ? new List<XmlValue>() : GetInputBinsXmlNames(pq);
            }
        }

        public static IEnumerable<XmlValue> GetInputBinsXmlNames(PrintQueue printQueue)
        {
            return GetXMLNamesForPath(printQueue, XmlBinNameXpaths);
        }

        public static IEnumerable<XmlValue> GetDuplexingXmlNames(PrintQueue printQueue)
        {
            return GetXMLNamesForPath(printQueue, XmlDuplexingXpaths);
        }
        
        /// <summary>
        /// xmlNameXpaths needs at least one entry, because with an empty list nodes stays null and
        /// the projection fails.
        /// </summary>
        public static IEnumerable<XmlValue> GetXMLNamesForPath(PrintQueue printQueue, List<string> xmlNameXpaths)
        {
            var xmlDocument = new XmlDocument();
            var printCapabilitiesStream = printQueue.GetPrintCapabilitiesAsXml();
            xmlDocument.Load(printCapabilitiesStream);

            var xmlNamespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
            xmlNamespaceManager.AddNamespace(xmlDocument.DocumentElement.Prefix, xmlDocument.DocumentElement.NamespaceURI);

            XmlNodeList nodes = null;
            int count = xmlNameXpaths.Count;
            for (int i = 0; i < count && (nodes == null || nodes.Count == 0); i++)
            {
                nodes = xmlDocument.SelectNodes(xmlNameXpaths[i], xmlNamespaceManager);
            }
            
            // The projection is deferred, so each XmlValue is built on enumeration. Every option
            // name must contain a colon, because otherwise Substring gets a length of -1 and
            // throws; e.g. "ns0:Tray2" gives Prefix "ns0" and the URI that the node has in scope
            // for that prefix.
            return nodes.OfType<XmlNode>()
                        .Select(node =>
                                {
                                    string name = node.Attributes[NameAttribute].Value;
                                    string prefix = name.Substring(0, name.IndexOf(':'));
                                    return new XmlValue()
                                    {
                                        Value = name,
                                        Prefix = prefix,
                                        NamespaceUri = node.GetNamespaceOfPrefix(prefix)
                                    };
                                });
        }

        public static PrintTicket SetPrintTicketInputBin(PrintTicket ticket, XmlValue xmlValue)
        {
            // This assignment changes the caller's ticket as well. The JobInputBin option looked
            // up below is then overwritten in a copy.
            ticket.InputBin = InputBin.AutoSelect;
            
            (XmlDocument xmlDocument, XmlNamespaceManager xmlNamespaceManager) = PrintTicketToXml(ticket);

            XmlNode element = xmlDocument.SelectSingleNode(XmlJobBinNamesXpath, xmlNamespaceManager);
            // Declaring the prefix on the root lets the new option name resolve when PrintTicket
            // parses the saved XML; an empty URI adds no declaration.
            if (xmlValue.NamespaceUri != string.Empty)
            {
                XmlAttribute newAttribute = xmlDocument.CreateAttribute("xmlns:" + xmlValue.Prefix);
                newAttribute.Value = xmlValue.NamespaceUri;
                xmlDocument.DocumentElement.Attributes.Append(newAttribute);
            }
            
            element.Attributes[NameAttribute].Value = xmlValue.Value;

            using MemoryStream memoryStream = new();
            xmlDocument.Save(memoryStream);
            // The stream is rewound so that the PrintTicket constructor reads from the start
            // instead of from the end of the written XML.
            memoryStream.Position = 0;
            
            return new PrintTicket(memoryStream);
        }

        public static PrintTicket SetDocumentPrintTicketDuplexing(PrintTicket ticket, DocumentDuplex documentDuplex)

        {
            (XmlDocument xmlDocument, XmlNamespaceManager xmlNamespaceManager) = PrintTicketToXml(ticket);
            
            // The enum member name becomes a psk keyword, e.g. DocumentDuplex.OneSided becomes
            // "psk:OneSided".
            string documentDuplexValue = $"psk:{documentDuplex}";
            
            XmlNode xmlNode = xmlDocument.SelectSingleNode(XmlDocumentDuplexXpath, xmlNamespaceManager);
            if(xmlNode != null)
            {
                xmlNode.Attributes[NameAttribute].Value = documentDuplexValue;
            }
            else
            {
                // When the ticket has no duplex option, a new psf:Feature holding one psf:Option
                // is built and appended as the last child of the psf:PrintTicket root; the psf URI
                // comes from the registered root prefix.
                string psfNamespace = xmlNamespaceManager.LookupNamespace("psf");
                
                // Create DocumentDuplex feature
                XmlElement xmlFeature = xmlDocument.CreateElement("psf", "Feature", psfNamespace);
                XmlAttribute attributeFeature = xmlDocument.CreateAttribute("name");
                attributeFeature.Value = "psk:DocumentDuplex";
                xmlFeature.Attributes.Append(attributeFeature);
                
                // Create option
                XmlElement xmlOption = xmlDocument.CreateElement("psf", "Option", psfNamespace);
                XmlAttribute attribute = xmlDocument.CreateAttribute("name");
                attribute.Value = documentDuplexValue;
                xmlOption.Attributes.Append(attribute);
                
                xmlFeature.AppendChild(xmlOption);

                xmlDocument["psf:PrintTicket"].AppendChild(xmlFeature);
            }
            
            using MemoryStream memoryStream = new();
            xmlDocument.Save(memoryStream);
            memoryStream.Position = 0;
            
            return new PrintTicket(memoryStream);
        }

        public static DocumentDuplex GetDocumentPrintTicketDuplexing(PrintTicket ticket)
        {
            (XmlDocument xmlDocument, XmlNamespaceManager xmlNamespaceManager) = PrintTicketToXml(ticket);

            XmlNode nodeOption = xmlDocument.SelectSingleNode(XmlDocumentDuplexXpath, xmlNamespaceManager);
            if (nodeOption != null)
            {
                // The text after the colon is parsed, e.g. "psk:OneSided" gives "OneSided". A
                // missing attribute makes the whole expression null, so TryParse fails, while a
                // name without a colon throws on index 1.
                bool parse = Enum.TryParse(nodeOption.Attributes[NameAttribute]?.Value?.Split(':')[1], out DocumentDuplex documentDuplex);
                if (parse)
                {
                    return documentDuplex;
                }
            }

            // This is returned when the option is missing or its name matches no enum member.
            return DocumentDuplex.OneSided;
        }

        /// <summary>
        /// Each call builds a fresh document from the ticket's XML stream, so edits reach the
        /// caller only through the new PrintTicket that the setters build.
        /// </summary>
        private static (XmlDocument xmlDocument, XmlNamespaceManager xmlNamespaceManager) PrintTicketToXml(PrintTicket ticket)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(ticket.GetXmlStream());

            var xmlNamespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
            xmlNamespaceManager.AddNamespace(xmlDocument.DocumentElement.Prefix, xmlDocument.DocumentElement.NamespaceURI);
            return (xmlDocument, xmlNamespaceManager);
        }
    }
}
