/*
 * Declares three collaboration modes: Document, Spreadsheet and Origin.
 */
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Contracts;

public enum CollaborationMode { Document, Spreadsheet, Origin }
