/*
 * Lists the printers known to the local print server as PrinterInfo entries and gathers
 * per-printer details for a print dialog: capabilities, paper sizes, defaults, hard margins and
 * shell icons. LoadPrinterInfoServer walks the local and connected print queues, maps each queue's
 * status to a localized string and optionally attaches an icon. Icons come from one shell
 * enumeration of printer items in GetPrintersWithIcons, kept in a name-keyed dictionary that
 * ResolvePrinterImage reuses and rebuilds when a name is missing. GetPrinterSnapshotAsync runs the
 * print-ticket query and the paper-size query in parallel on background threads, preferring
 * ticket-derived defaults over a spooler query. Most failures are logged or swallowed and turn
 * into null or empty results rather than exceptions.
 */
#nullable disable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Printing.IndexedProperties;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using quarefen;
using QuareFen;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.Telemetry;
using QuareFen.Wpf;
using QuareFen.Wpf.ResourceResolution;
using MiraLor.MeasurementUnits;
using NativeWrappers;
using static NativeWrappers.Shell32;

namespace MiraLor;

/// <summary>
/// Utility class to retrieve information about installed printers.
/// </summary>
public static class PrinterUtils
{
    /// <summary>
    /// Get all info about the printers 
    /// </summary>
    /// <returns>Installed printers</returns>
    public static List<PrinterInfo> LoadPrinters()
    {
        // The main window handle becomes the owner window for the shell calls made while loading
        // icons; it is IntPtr.Zero when the window cannot be resolved.
        return LoadPrinters(GetMainWindowHandle());
    }

    public static List<PrinterInfo> LoadPrinters(IntPtr hwndOwner)
    {
        // The icon dictionary starts empty rather than null, so the ??= in LoadPrinterInfoServer
        // leaves it alone and the first ResolvePrinterImage call finds the name missing and fills
        // it with one shell enumeration.
        List<PrinterInfo> printers = [];
        Dictionary<string, Icon> icons = [];
        // Only the list is returned; the index of the default printer that the call also yields is
        // not passed on.
        LoadPrinterInfoServer(ref printers, ref icons, hwndOwner, true, out int defaultPrinter);
        return printers;
    }

    public static List<PrinterInfo> LoadPrintersWithoutIcons()
    {
        // A null dictionary together with loadIcons set to false skips the shell enumeration
        // entirely, so every entry keeps a null Image.
        List<PrinterInfo> printers = [];
        Dictionary<string, Icon> icons = null;
        LoadPrinterInfoServer(ref printers, ref icons, IntPtr.Zero, false, out int defaultPrinter);
        return printers;
    }

    /// <summary>
    /// Sets Image on entries that already exist, for example a list from LoadPrintersWithoutIcons;
    /// a null or empty list returns at once without touching the shell.
    /// </summary>
    public static void ResolvePrinterIcons(IList<PrinterInfo> printers, IntPtr hwndOwner)
    {
        if (printers == null || printers.Count == 0)
        {
            return;
        }

        Dictionary<string, Icon> icons = null;

        // If the enumeration throws, icons stays null and ResolvePrinterImage then hands every
        // printer the generic printer image.
        try
        {
            icons = GetPrintersWithIcons(hwndOwner);
        }
        catch (Exception ex)
        {
            const string LogTag = "Print";
            Log.WriteRelease(LogTag, $"Failed to enumerate printer icons. Falling back to the generic printer image. Exception: {ex}");
        }

        foreach (PrinterInfo printer in printers)
        {
            // A failure for one printer is logged and leaves that entry's Image as it was, so the
            // remaining printers are still processed.
            try
            {
                printer.Image = ResolvePrinterImage(printer.PrinterName, ref icons, hwndOwner);
            }
            catch (Exception ex)
            {
                const string LogTag = "Print";
                Log.WriteRelease(LogTag, $"Failed to load the icon for printer '{printer.PrinterName}'. Exception: {ex}");
            }
        }
    }

    /// <summary>
    /// Looks the printer up by exact name, then by substring, and returns the bundled "printer" PNG
    /// when no icon matches or when icons is null. The ref parameter lets a rebuilt dictionary
    /// replace the caller's copy, so later printers reuse it.
    /// </summary>
    private static ImageSource ResolvePrinterImage(string printerName, ref Dictionary<string, Icon> icons, IntPtr hwndOwner)
    {
        ImageSource image = null;

        if (icons != null && printerName != null)
        {
            // A missing name triggers a full re-enumeration, which picks up printers added since
            // the dictionary was built; an exception from that call propagates to the caller.
            if (!icons.ContainsKey(printerName))
            {
                icons = GetPrintersWithIcons(hwndOwner);
            }

            if (icons.TryGetValue(printerName, out Icon icon))
            {
                image = icon.ToImageSource();
            }
            else
            {
                // Shell display names can differ from queue names, so any key that contains the
                // queue name is accepted. Later matches overwrite earlier ones: with keys "Laser"
                // and "Laser on Server" and name "Laser", whichever key comes last in enumeration
                // order supplies the icon.
                foreach (KeyValuePair<string, Icon> item in icons)
                {
                    if (item.Key.Contains(printerName))
                    {
                        image = item.Value.ToImageSource();
                    }
                }
            }
        }

        // Both a null dictionary and a name with no match end here, so the result is never null.
        return image ?? DpiAwareImageTools.LoadImage("printer", "png");
    }

    /// <summary>
    /// Returns the handle of the application main window as an owner window handle for shell and dialog interop.
    /// </summary>
    public static IntPtr GetMainWindowHandle()
    {
        try
        {
            // WindowInteropHelper.Handle is zero while the window has no native handle yet, so
            // callers can receive IntPtr.Zero without the catch being reached.
            return new WindowInteropHelper(EldaNix.Current.MainWindow).Handle;
        }
        catch (Exception ex)
        {
            const string LogTag = "Print";
            Log.WriteRelease(LogTag, $"Failed to get the main window handle for printer enumeration, falling back to IntPtr.Zero. Exception: {ex}");
            return IntPtr.Zero;
        }
    }

    /// <summary>
    /// Gets all printers connected to the computer.
    /// </summary>
    private static void LoadPrinterInfoServer(ref List<PrinterInfo> printers, ref Dictionary<string, Icon> icons, IntPtr hwndOwner, bool loadIcons, out int defaultPrinter)
    {
        // Stays 0 when the default printer cannot be read or is not among the queues, so index 0
        // doubles as the fallback default.
        defaultPrinter = 0;
        // The caller's list is replaced, not appended to, so entries passed in by reference are
        // discarded.
        printers = [];
        LocalPrintServer localPrintServer;

        try
        {
            // Without a print server there is nothing to enumerate; the method returns early with
            // the empty list and defaultPrinter 0.
            localPrintServer = new LocalPrintServer();
        }
        catch (PrintServerException ex)
        {
            const string LogTag = "Print";
            Log.WriteRelease(LogTag, $"Failed to open the local print server, the printer list stays empty. Exception: {ex}");
            return;
        }

        using LocalPrintServer ownedPrintServer = localPrintServer;

        using PrintQueueCollection printQueues = localPrintServer.GetPrintQueues(
            new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });
        // Local queues and printer connections are both requested, so printers shared from other
        // machines appear alongside local ones.
        IEnumerator printersEnumerator = printQueues.GetEnumerator();

        string defaultPrinterName = string.Empty;

        try
        {
            // A failure leaves the name empty, which matches no queue, so defaultPrinter keeps its
            // value of 0.
            defaultPrinterName = localPrintServer.DefaultPrintQueue.Name;

        }
        catch { }

        if (loadIcons)
        {
            try
            {
                // Only fills the dictionary when it is null; an empty dictionary from LoadPrinters
                // is filled later by ResolvePrinterImage, and a failure here is swallowed because
                // ResolvePrinterImage also falls back.
                icons ??= GetPrintersWithIcons(hwndOwner);
            }
            catch
            {
            }
        }

        PrintQueue printQueue = null;
        // Each queue is handled in its own try, so one unreadable queue is skipped silently while
        // the rest are still listed.
        while (printersEnumerator.MoveNext())
        {
            try
            {
                printQueue = (PrintQueue)printersEnumerator.Current;
                string printerName = printQueue.Name;

                ImageSource imageSource = null;

                if (loadIcons)
                {
                    try
                    {
                        imageSource = ResolvePrinterImage(printerName, ref icons, hwndOwner);
                    }
                    catch (Exception ex)
                    {
                        const string LogTag = "Print";
                        Log.WriteRelease(LogTag, $"Failed to load the icon for printer '{printerName}', the printer is listed without an image. Exception: {ex}");
                        imageSource = null;
                    }
                }

                if (printQueue.Name == defaultPrinterName)
                {
                    // Read before Add, so the count equals the index this printer is about to get;
                    // with two printers already listed, the default becomes index 2.
                    defaultPrinter = printers.Count;
                }

                // Only single status values are matched. PrintQueueStatus is a flags enum, so a
                // combined value such as Paused | Offline falls through to the discard arm and
                // gives a null status.
                string tooltipStatus = printQueue.QueueStatus switch
                {
                    PrintQueueStatus.Busy => SharedStrings.PrintQueueStatus_Busy,
                    PrintQueueStatus.DoorOpen => SharedStrings.PrintQueueStatus_DoorOpen,
                    PrintQueueStatus.Error => SharedStrings.PrintQueueStatus_Error,
                    PrintQueueStatus.Initializing => SharedStrings.PrintQueueStatus_Initializing,
                    PrintQueueStatus.IOActive => SharedStrings.PrintQueueStatus_IOActive,
                    PrintQueueStatus.ManualFeed => SharedStrings.PrintQueueStatus_ManualFeed,
                    PrintQueueStatus.None => SharedStrings.PrintQueueStatus_None,
                    PrintQueueStatus.NotAvailable => SharedStrings.PrintQueueStatus_NotAvailable,
                    PrintQueueStatus.NoToner => SharedStrings.PrintQueueStatus_NoToner,
                    PrintQueueStatus.Offline => SharedStrings.PrintQueueStatus_Offline,
                    PrintQueueStatus.OutOfMemory => SharedStrings.PrintQueueStatus_OutOfMemory,
                    PrintQueueStatus.OutputBinFull => SharedStrings.PrintQueueStatus_OutputBinFull,
                    PrintQueueStatus.PagePunt => SharedStrings.PrintQueueStatus_PagePunt,
                    PrintQueueStatus.PaperJam => SharedStrings.PrintQueueStatus_PaperJam,
                    PrintQueueStatus.PaperOut => SharedStrings.PrintQueueStatus_PaperOut,
                    PrintQueueStatus.PaperProblem => SharedStrings.PrintQueueStatus_PaperProblem,
                    PrintQueueStatus.Paused => SharedStrings.PrintQueueStatus_Paused,
                    PrintQueueStatus.PendingDeletion => SharedStrings.PrintQueueStatus_PendingDeletion,
                    PrintQueueStatus.PowerSave => SharedStrings.PrintQueueStatus_PowerSave,
                    PrintQueueStatus.Printing => SharedStrings.PrintQueueStatus_Printing,
                    PrintQueueStatus.Processing => SharedStrings.PrintQueueStatus_Processing,
                    PrintQueueStatus.ServerUnknown => SharedStrings.PrintQueueStatus_ServerUnknown,
                    PrintQueueStatus.TonerLow => SharedStrings.PrintQueueStatus_TonerLow,
                    PrintQueueStatus.UserIntervention => SharedStrings.PrintQueueStatus_UserIntervention,
                    PrintQueueStatus.Waiting => SharedStrings.PrintQueueStatus_Waiting,
                    PrintQueueStatus.WarmingUp => SharedStrings.PrintQueueStatus_WarmingUp,
                    _ => null,
                };

                // The tooltip and the status description share the same localized string. The
                // driver name ends with a line break so the format places the port on a second
                // line.
                PrinterInfo printerInfo = new PrinterInfo
                {
                    PrinterName = printerName,
                    PrinterFullName = printQueue.FullName,
                    PrinterDescription = string.Format(
                        SharedStrings.PrinterTooltipDriver,
                        printQueue.QueueDriver.Name + Environment.NewLine,
                        printQueue.QueuePort.Name),
                    TooltipStatus = tooltipStatus,
                    StatusDescription = tooltipStatus,
                    Image = imageSource,
                };

                printers.Add(printerInfo);
            }
            catch { }
            finally
            {
                // Runs for both successful and failed iterations, so every enumerated queue object
                // is disposed after its data has been copied into PrinterInfo.
                printQueue?.Dispose();
                printQueue = null;
            }
        }
    }

    /// <summary>
    /// Carries the ticket query results between the background task and the snapshot. A new empty
    /// instance means nothing could be read, and DuplexingXmlNames defaults to an empty array so
    /// consumers never see null.
    /// </summary>
    private sealed class CapabilitiesResult
    {
        public PrintCapabilities Capabilities { get; init; }
        public IReadOnlyList<XmlValue> DuplexingXmlNames { get; init; } = Array.Empty<XmlValue>();
        public PrinterDefaults TicketDefaults { get; init; }
        public PrintTicket Ticket { get; init; }
    }

    /// <summary>
    /// Gathers everything the print dialog needs about one printer - capabilities, paper sizes, printer defaults and the hard margins - on a background thread.
    /// </summary>
    public static async Task<PrinterSnapshot> GetPrinterSnapshotAsync(
        string printQueueName,
        string printerFullName,
        bool loadPrinterDefaults,
        CancellationToken token)
    {
        // The capabilities query and the paper-size query touch the spooler independently, so they
        // run in parallel on thread-pool threads.
        Task<CapabilitiesResult> capabilitiesTask = Task.Run(
            () => GetCapabilities(printQueueName),
            token);

        Task<PrinterSettings.PaperSizeCollection> paperSizesTask = Task.Run(
            () => GetPaperSizes(printerFullName),
            token);

        await Task.WhenAll(capabilitiesTask, paperSizesTask).DoNotWaitIfCancelled(token).ConfigureAwait(false);

        // Read only after the await, when both tasks have been awaited together.
        CapabilitiesResult capabilities = capabilitiesTask.Result;

        PrinterDefaults printerDefaults = null;
        if (loadPrinterDefaults)
        {
            PrinterDefaults fromTicket = capabilities.TicketDefaults;
            // Defaults taken from the print ticket avoid a second spooler query;
            // GetPrinterDefaults runs only when the ticket lacked a media name, orientation or
            // colour, or its media name has no PaperKind.
            printerDefaults = fromTicket ??
                              await Task.Run(() => GetPrinterDefaults(printerFullName), token).DoNotWaitIfCancelled(token).ConfigureAwait(false);
        }

        // Hard margins are computed only together with printer defaults and need the ticket
        // captured by GetCapabilities; a null ticket yields null.
        Thickness? hardMarginTw = loadPrinterDefaults
            ? ComputeHardMarginTwFromTicket(capabilities.Ticket, printerFullName)
            : null;

        return new PrinterSnapshot
        {
            Capabilities = capabilities.Capabilities,
            DuplexingXmlNames = capabilities.DuplexingXmlNames,
            PaperSizes = paperSizesTask.Result,
            PrinterDefaults = printerDefaults,
            HardMarginTw = hardMarginTw,
        };
    }

    /// <summary>
    /// An empty name, an unknown queue or a PrintSystemException each produce an empty
    /// CapabilitiesResult; telemetry records only the PrintSystemException.
    /// </summary>
    private static CapabilitiesResult GetCapabilities(string printQueueName)
    {
        if (string.IsNullOrEmpty(printQueueName))
        {
            return new CapabilitiesResult();
        }

        try
        {
            using PrintQueue printQueue = GetPrintQueueByName(printQueueName);

            if (printQueue == null)
            {
                return new CapabilitiesResult();
            }

            // The user ticket carries per-user changes, so it wins over the queue default; with
            // neither available, capabilities stay null and only the ticket defaults attempt runs.
            PrintTicket ticket = printQueue.UserPrintTicket ?? printQueue.DefaultPrintTicket;
            PrintCapabilities capabilities = ticket != null ? printQueue.GetPrintCapabilities(ticket) : null;
            PrinterDefaults ticketDefaults = GetDefaultsFromTicket(ticket);

            // Reaching the XPS schema lookup requires capabilities that expose a duplexing list
            // with zero entries. A null DuplexingCapability makes "?.Count != 0" compare null with
            // 0, which is true, so that case also returns early without names.
            if (capabilities == null || capabilities.DuplexingCapability?.Count != 0)
            {
                return new CapabilitiesResult { Capabilities = capabilities, TicketDefaults = ticketDefaults, Ticket = ticket };
            }

            // The duplexing XPS names are part of the XPS print schema, which only XPS drivers
            // provide. Some non-XPS drivers (e.g. PDF writers) expose a valid print schema which
            // nevertheless does not contain the expected element - keep the capabilities then.
            try
            {
                // Reads duplexing names from the print schema only for drivers that report no
                // duplex options through the managed capabilities.
                return new CapabilitiesResult
                {
                    Capabilities = capabilities,
                    TicketDefaults = ticketDefaults,
                    Ticket = ticket,
                    DuplexingXmlNames = XpsPrinterUtils.GetDuplexingXmlNames(printQueue).ToList(),
                };
            }
            catch (Exception ex)
            {
                const string LogTag = "Print";
                Log.WriteRelease(LogTag, $"Failed to read the duplexing options of printer '{printQueueName}' from the print schema. Exception: {ex}");
                return new CapabilitiesResult { Capabilities = capabilities, TicketDefaults = ticketDefaults, Ticket = ticket };
            }
        }
        catch (PrintSystemException ex)
        {
            // Any PrintSystemException, including one from GetPrintQueueByName or
            // GetPrintCapabilities, discards everything gathered so far.
            MsTelemetry.Instance.SendException(ex, false);
            return new CapabilitiesResult();
        }
    }

    /// <summary>
    /// Reads printer defaults from the printer default print ticket without a spooler round-trip.
    /// </summary>
    private static PrinterDefaults GetDefaultsFromTicket(PrintTicket ticket)
    {
        // Paper name, orientation and colour are all required; a missing one returns null so the
        // caller falls back to GetPrinterDefaults.
        if (ticket?.PageMediaSize?.PageMediaSizeName == null ||
            ticket.PageOrientation == null ||
            ticket.OutputColor == null)
        {
            return null;
        }

        // A media name without a PaperKind equivalent also returns null, since PaperRawKind must
        // hold a System.Drawing paper kind.
        PaperKind? paperKind = ticket.PageMediaSize.PageMediaSizeName.ToPaperKind();

        if (paperKind == null)
        {
            return null;
        }

        // Copies default to 1 when the ticket has no count, and Collate is true unless the ticket
        // explicitly says Uncollated, so a missing collation counts as collated. The
        // document-level duplexing lookup always maps to a value, so Duplex is never null.
        PrinterDefaults defaults = new PrinterDefaults
        {
            Copies = ticket.CopyCount ?? 1,
            Collate = ticket.Collation != Collation.Uncollated,
            Duplex = ToDuplex(ticket.Duplexing) ??
                     ToDuplex(XpsPrinterUtils.GetDocumentPrintTicketDuplexing(ticket)),
            Landscape = ticket.PageOrientation == PageOrientation.Landscape,
            PaperRawKind = (int)paperKind.Value,
            Color = ticket.OutputColor == OutputColor.Color,
        };
        return defaults;
    }

    private static Duplex? ToDuplex(Duplexing? duplexing)
    {
        // Long-edge duplexing maps to Duplex.Vertical and short-edge to Duplex.Horizontal,
        // following System.Drawing naming; a null or unlisted value returns null so the caller can
        // try another source.
        return duplexing switch
        {
            Duplexing.OneSided => Duplex.Simplex,
            Duplexing.TwoSidedLongEdge => Duplex.Vertical,
            Duplexing.TwoSidedShortEdge => Duplex.Horizontal,
            _ => null,
        };
    }

    private static Duplex ToDuplex(DocumentDuplex documentDuplex)
    {
        // Unlike the nullable overload, every unlisted value, including one-sided, maps to
        // Simplex, so this overload always produces a result.
        return documentDuplex switch
        {
            DocumentDuplex.TwoSidedLongEdge => Duplex.Vertical,
            DocumentDuplex.TwoSidedShortEdge => Duplex.Horizontal,
            _ => Duplex.Simplex,
        };
    }

    /// <summary>
    /// Computes the printer's hard margins from its print ticket.
    /// </summary>
    private static Thickness? ComputeHardMarginTwFromTicket(PrintTicket ticket, string printerFullName)
    {
        // Width, height and orientation are needed by both helpers below, so a ticket missing any
        // of them yields no hard margins.
        if (ticket?.PageMediaSize?.Width == null ||
            ticket.PageMediaSize.Height == null ||
            ticket.PageOrientation == null)
        {
            return null;
        }

        try
        {
            RectangleF? imageableArea = GetPrinterImageableAreaForTicket(ticket, printerFullName);

            if (imageableArea == null)
            {
                return null;
            }

            // Any exception from the System.Drawing query or the unit conversions is logged and
            // turned into null rather than failing the snapshot.
            return GetPrinterHardmarginFromTicket(ticket, imageableArea);
        }
        catch (Exception ex)
        {
            const string LogTag = "Print";
            Log.WriteRelease(LogTag, $"Failed to compute the hard margins of printer '{printerFullName}' from its print ticket. Exception: {ex}");
            return null;
        }
    }

    /// <summary>
    /// The caller owns and must dispose the returned queue. A direct lookup is tried first; if it
    /// throws PrintSystemException, the queues are enumerated and the first whose Name or FullName
    /// equals the argument is kept.
    /// </summary>
    private static PrintQueue GetPrintQueueByName(string printQueueName)
    {
        using LocalPrintServer localPrintServer = new LocalPrintServer();

        try
        {
            return localPrintServer.GetPrintQueue(printQueueName);
        }
        catch (PrintSystemException ex)
        {
            const string LogTag = "Print";
            Log.WriteRelease(LogTag, $"GetPrintQueue('{printQueueName}') failed, falling back to enumeration. Exception: {ex.Message}");

            PrintQueue match = null;
            foreach (PrintQueue pq in localPrintServer.GetPrintQueues(
                new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }))
            {
                // Only the first match is kept; every other queue, including later duplicates, is
                // disposed immediately. The method returns null when nothing matches.
                if (match == null && (pq.Name == printQueueName || pq.FullName == printQueueName))
                {
                    match = pq;
                }
                else
                {
                    pq.Dispose();
                }
            }

            return match;
        }
    }

    /// <summary>
    /// Gets the document paper defaults (paper size and orientation) of a specific printer.
    /// </summary>
    public static Task<DocumentPaperDefaults> GetDocumentPaperDefaultsAsync(string printerFullName, CancellationToken token)
    {
        // An empty name completes synchronously with null without starting a background task.
        if (string.IsNullOrEmpty(printerFullName))
        {
            return Task.FromResult<DocumentPaperDefaults>(null);
        }

        return Task.Run(
            () => ToDocumentPaperDefaults(
                GetPrinterDefaults(printerFullName),
                GetPaperSizes(printerFullName)),
            token);
    }

    /// <summary>
    /// Returns null when the defaults are unknown. Otherwise it prefers a named paper kind, then
    /// explicit inches for a custom size, then the raw kind alone when the printer does not list
    /// it.
    /// </summary>
    private static DocumentPaperDefaults ToDocumentPaperDefaults(PrinterDefaults defaults, PrinterSettings.PaperSizeCollection paperSizes)
    {
        if (defaults == null)
        {
            return null;
        }

        // A null collection or no matching raw kind leaves paperSize null, which selects the last
        // branch.
        PaperSize paperSize = paperSizes?.Cast<PaperSize>().FirstOrDefault(ps => ps.RawKind == defaults.PaperRawKind);

        // A standard size is reported by kind only; for example, a default raw kind of 9 found in
        // the list as PaperKind.A4 gives PaperSize 9 with no dimensions.
        if (paperSize != null && paperSize.Kind != PaperKind.Custom)
        {
            DocumentPaperDefaults result = new DocumentPaperDefaults
            {
                PaperSize = (uint)paperSize.Kind,
                Landscape = defaults.Landscape,
            };
            return result;
        }

        if (paperSize != null)
        {
            // Custom sizes report PaperSize 0 with explicit dimensions converted from hundredths
            // of an inch; a width of 850 becomes 8.5 inches.
            double widthInches = (double)(quarefen.MeasureTypes.Inches)new HundredthsOfInch(paperSize.Width);
            double heightInches = (double)(quarefen.MeasureTypes.Inches)new HundredthsOfInch(paperSize.Height);

            // A zero or negative dimension makes the custom size unusable, so null is returned
            // instead of a zero-sized page.
            if (widthInches > 0 && heightInches > 0)
            {
                return new DocumentPaperDefaults
                {
                    PaperSize = 0,
                    Landscape = defaults.Landscape,
                    WidthInches = widthInches,
                    HeightInches = heightInches,
                };
            }

            return null;
        }

        // Used when the printer's size list does not contain the default raw kind; the raw kind is
        // reported only if it is a named, nonzero PaperKind value, otherwise null.
        if (Enum.IsDefined(typeof(PaperKind), defaults.PaperRawKind) && defaults.PaperRawKind != 0)
        {
            return new DocumentPaperDefaults
            {
                PaperSize = (uint)defaults.PaperRawKind,
                Landscape = defaults.Landscape,
            };
        }

        return null;
    }

    private static PrinterSettings.PaperSizeCollection GetPaperSizes(string printerFullName)
    {
        try
        {
            // Any failure yields null, which callers treat as "no paper list" rather than an
            // error.
            return PrinterPropertiesDialog.GetPaperSizes(printerFullName);
        }
        catch (Exception ex)
        {
            const string LogTag = "Print";
            Log.WriteRelease(LogTag, $"Failed to read the paper sizes of printer '{printerFullName}'. Exception: {ex}");
            return null;
        }
    }

    private static PrinterDefaults GetPrinterDefaults(string printerFullName)
    {
        try
        {
            // Setting PrinterName makes System.Drawing read the copies, collation, duplex,
            // orientation, paper and colour defaults from the spooler for that printer.
            PrintDocument doc = new PrintDocument();
            doc.PrinterSettings.PrinterName = printerFullName;

            PrinterSettings printerSettings = doc.PrinterSettings;
            PageSettings defaultPageSettings = printerSettings.DefaultPageSettings;

            PrinterDefaults defaults = new PrinterDefaults
            {
                Copies = printerSettings.Copies,
                Collate = printerSettings.Collate,
                Duplex = printerSettings.Duplex,
                Landscape = defaultPageSettings.Landscape,
                PaperRawKind = defaultPageSettings.PaperSize.RawKind,
                Color = defaultPageSettings.Color,
            };
            return defaults;
        }
        catch (Exception ex)
        {
            const string LogTag = "Print";
            Log.WriteRelease(LogTag, $"Failed to read defaults for printer '{printerFullName}' from the spooler; using defaults. Exception: {ex}");
            // Callers receive null and continue without defaults.
            return null;
        }
    }

    /// <summary>
    /// Asks System.Drawing for the printable area of the ticket's paper on the named printer and
    /// returns it in device-independent pixels, or null if the ticket has no size or the query
    /// throws.
    /// </summary>
    public static RectangleF? GetPrinterImageableAreaForTicket(PrintTicket ticket, string printerName)
    {
        PageMediaSize pageMediaSize = ticket.PageMediaSize;
        double? widthPixels = pageMediaSize?.Width;
        double? heightPixels = pageMediaSize?.Height;

        if (widthPixels != null && heightPixels != null)
        {
            // Print ticket media sizes are in 1/96-inch units; converting to hundredths of an inch
            // matches what PaperSize expects, for example 816 DIP becomes 850.
            HundredthsOfInch width = (HundredthsOfInch)new DeviceIndependentPixels(widthPixels.Value);
            HundredthsOfInch height = (HundredthsOfInch)new DeviceIndependentPixels(heightPixels.Value);
            bool isLandscape = ticket.PageOrientation == PageOrientation.Landscape;

            // PaperSize describes the sheet in portrait form, so the shorter side always goes
            // first regardless of the ticket's orientation.
            if (width > height)
            {
                (width, height) = (height, width);
            }

            PrintDocument printDocument = new PrintDocument();
            printDocument.PrinterSettings.PrinterName = printerName;
            PageSettings pageSettings = printDocument.DefaultPageSettings;
            // The custom PaperSize is built from the rounded hundredths and replaces the printer's
            // default paper on these page settings, so PrintableArea is measured for this sheet
            // size.
            pageSettings.PaperSize = new PaperSize(
                pageMediaSize.PageMediaSizeName.ToString(),
                Convert.ToInt32((double)width),
                Convert.ToInt32((double)height));

            try
            {
                // PrintableArea is in hundredths of an inch; each value is converted back to
                // device-independent pixels so the result shares units with the ticket.
                RectangleF printableArea = printDocument.DefaultPageSettings.PrintableArea;

                DeviceIndependentPixels printerHardMarginX = (DeviceIndependentPixels)new HundredthsOfInch(printableArea.X);
                DeviceIndependentPixels printerHardMarginY = (DeviceIndependentPixels)new HundredthsOfInch(printableArea.Y);
                DeviceIndependentPixels imageableWidth = (DeviceIndependentPixels)new HundredthsOfInch(printableArea.Width);
                DeviceIndependentPixels imageableHeight = (DeviceIndependentPixels)new HundredthsOfInch(printableArea.Height);

                // Only width and height are swapped for landscape; the X and Y offsets are used as
                // read.
                if (isLandscape)
                {
                    (imageableHeight, imageableWidth) = (imageableWidth, imageableHeight);
                }

                // The RectangleF holds the top-left offset and the printable size, all in
                // device-independent pixels.
                return new RectangleF(
                    (float)printerHardMarginX.Value,
                    (float)printerHardMarginY.Value,
                    (float)imageableWidth.Value,
                    (float)imageableHeight.Value);
            }
            catch (Exception)
            {
                // ignored, a default printer should be selected but at this point could not be retrieved
            }
        }

        return null;
    }

    /// <summary>
    /// Turns a printable rectangle into a Thickness in twips. Left and top come from the
    /// rectangle's offset, right and bottom from the space that remains, and a null area returns an
    /// all-zero Thickness.
    /// </summary>
    public static Thickness GetPrinterHardmarginFromTicket(PrintTicket ticket, RectangleF? imageableArea)
    {
        if (imageableArea != null)
        {
            // Accessing .Value assumes a complete media size; ComputeHardMarginTwFromTicket checks
            // width and height before calling.
            DeviceIndependentPixels pageWidth = new DeviceIndependentPixels(ticket.PageMediaSize.Width.Value);
            DeviceIndependentPixels pageHeight = new DeviceIndependentPixels(ticket.PageMediaSize.Height.Value);

            // flip the layout if printing in landscape mode
            if ((pageHeight > pageWidth && ticket.PageOrientation == PageOrientation.Landscape) ||
                (pageWidth > pageHeight && ticket.PageOrientation == PageOrientation.Portrait))
            {
                (pageHeight, pageWidth) = (pageWidth, pageHeight);
            }

            DeviceIndependentPixels imageableLeftX = new DeviceIndependentPixels((double)imageableArea.Value.X);
            DeviceIndependentPixels imageableTopY = new DeviceIndependentPixels((double)imageableArea.Value.Y);
            // Width and height are rounded to whole pixels so small floating-point differences do
            // not leave tiny margins.
            DeviceIndependentPixels imageableWidth = new DeviceIndependentPixels((double)Math.Round(imageableArea.Value.Width));
            DeviceIndependentPixels imageableHeight = new DeviceIndependentPixels((double)Math.Round(imageableArea.Value.Height));

            // Despite its name, this value is the space to the right of the printable area and
            // becomes the Thickness right side; for example, page width 816, X 24 and width 768
            // give 24 DIP, which is 360 twips.
            DeviceIndependentPixels left = pageWidth - imageableWidth - imageableLeftX;
            // reversed top and bottom margins
            DeviceIndependentPixels bottom = pageHeight - imageableHeight - imageableTopY;

            // A printable area larger than the page would give negative margins, so both remaining
            // sides are clamped to zero.
            left = new DeviceIndependentPixels(Math.Max(0d, (double)left));
            bottom = new DeviceIndependentPixels(Math.Max(0d, (double)bottom));

            // the hard margin is defined as the distance between the paper sheet border and margin guide
            // on some printers the whole sheet page is unprintable so the left and bottom margin 
            // are set to zero
            return new Thickness(
                ((quarefen.MeasureTypes.Twips)imageableLeftX).Value,
                ((quarefen.MeasureTypes.Twips)imageableTopY).Value,
                ((quarefen.MeasureTypes.Twips)left).Value,
                ((quarefen.MeasureTypes.Twips)bottom).Value);
        }

        return default;
    }

    /// <summary>
    /// Retrieves the shell icons of the installed printers, keyed by printer name.
    /// </summary>
    private static Dictionary<string, Icon> GetPrintersWithIcons(IntPtr hwndOwner)
    {
        // Builds a map from shell display name to a managed Icon copy for each non-folder item in
        // the folder that SHGetFolderLocation resolves, returning an empty map if that call fails.
        Dictionary<string, Icon> map = [];
        IShellFolder sfDesktop = GetDesktopFolder();
        try
        {
            // The owner window handle is passed on to the shell calls; the returned location must
            // be freed with ILFree, which the finally further down does.
            int hr = SHGetFolderLocation(hwndOwner, 4, IntPtr.Zero, 0, out IntPtr idPrinters);
            if (hr == 0)
            {
                try
                {
                    StringBuilder buffer = new StringBuilder(260);
                    IntPtr ptrISF = IntPtr.Zero;
                    Guid tempGuid = Shell32.IID_IShellFolder;
                    sfDesktop.BindToObject(idPrinters, IntPtr.Zero, ref tempGuid, ref ptrISF);
                    // The typed wrapper holds its own reference to the folder, so the raw pointer
                    // from BindToObject is released at once.
                    object printersFolderObject = Marshal.GetTypedObjectForIUnknown(ptrISF, ShellFolderType);
                    Marshal.Release(ptrISF);
                    try
                    {
                        IShellFolder sfPrinters = (IShellFolder)printersFolderObject;
                        // Only non-folder items are enumerated; the enumerator pointer is wrapped
                        // and released the same way as the folder.
                        sfPrinters.EnumObjects(hwndOwner, ESHCONTF.SHCONTF_NONFOLDERS, out IntPtr ptrEnum);
                        object printersEnumObject = Marshal.GetTypedObjectForIUnknown(ptrEnum, EnumIDListType);
                        Marshal.Release(ptrEnum);
                        try
                        {
                            IEnumIDList enumPrinters = (IEnumIDList)printersEnumObject;
                            IntPtr[] idChild = new IntPtr[1];
                            int celtFetched = 0;
                            STRRET name = default;
                            // Items are fetched one at a time and the loop stops when Next fails
                            // or returns no item.
                            while (enumPrinters.Next(1, idChild, ref celtFetched) == 0 && celtFetched == 1)
                            {
                                sfPrinters.GetDisplayNameOf(idChild[0], ESHGDN.SHGDN_NORMAL, ref name);
                                // A name that cannot be converted into the 260-character buffer
                                // skips that item, while its child item is still freed below.
                                int hrname = StrRetToBuf(ref name, idChild[0], buffer, (uint)buffer.Capacity);
                                if (hrname == 0)
                                {
                                    IntPtr fullPidl = ILCombine(idPrinters, idChild[0]);
                                    string printername = buffer.ToString();

                                    SHFILEINFO shinfo = new SHFILEINFO();
                                    // The child item is combined with the folder location into an
                                    // absolute item, because SHGetFileInfo with SHGFI_PIDL expects
                                    // a full item; overlays are included in the icon.
                                    SHGetFileInfo(fullPidl, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), SHGFI.SHGFI_ICON | SHGFI.SHGFI_ADDOVERLAYS | SHGFI.SHGFI_PIDL);
                                    ILFree(fullPidl);

                                    // Clone gives the Icon its own copy, so destroying the shell's
                                    // icon handle on the next line does not invalidate the
                                    // returned Icon.
                                    Icon iconForPrinter = (Icon)Icon.FromHandle(shinfo.hIcon).Clone();
                                    DestroyIcon(shinfo.hIcon);

                                    // Dictionary.Add throws on a duplicate display name; the
                                    // exception leaves the method after the finally blocks release
                                    // the shell objects.
                                    map.Add(printername, iconForPrinter);
                                }

                                // Each child item returned by Next is freed on every iteration,
                                // whether or not its name was read.
                                ILFree(idChild[0]);
                            }
                        }
                        finally
                        {
                            // The enumerator is released before the printer folder, which in turn
                            // is released before the folder location is freed, reversing the order
                            // in which they were obtained.
                            Marshal.ReleaseComObject(printersEnumObject);
                        }
                    }
                    finally
                    {
                        Marshal.ReleaseComObject(printersFolderObject);
                    }
                }
                finally
                {
                    ILFree(idPrinters);
                }
            }
        }
        finally
        {
            // The desktop folder obtained from GetDesktopFolder is released last, even when
            // SHGetFolderLocation fails.
            Marshal.ReleaseComObject(sfDesktop);
        }
        return map;
    }
}
