/*
 * Imports mail messages, calendar appointments and contacts from a PST or OST file into the mail,
 * calendar and contacts accounts held by a PstImportContext, rebuilding the file's folder tree as
 * account folders. GetItemsCount and Import both walk the tree recursively, turning each PST
 * folder into a backslash-separated source path that is resolved under the matching account and,
 * during import, created. GetItemsCount must run first: it creates the shared cache of existing
 * item ids and per-item import decisions that the message and appointment checks read and that
 * Import then reuses. After importing, Import releases the file and starts background
 * synchronization for each account that received items or new folders.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Colors;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Import;
using QuareFen.Core.Contracts.Interfaces;
using XstReader;
using static OfficeSuite.Calendar.Core.DataServices.CalendarFolderEntityExtensions;
using static OfficeSuite.Mail.Storage.Entities.FolderExntensions;
using MailFolderAttributes = OfficeSuite.Mail.Common.Enums.MailFolderAttributes;

namespace OfficeSuite.Organizer.Import.Pst
{
	internal class PstImportService : IPstImportService
	{
		/// <summary>
		/// The open reader; null means no file is open, which is what OpenPstFile checks before
		/// reading the tree again.
		/// </summary>
		private XstFile? pstFile;

		/// <summary>
		/// Folder tree read from the file. DetermineSpecialFolderType compares folders against its
		/// well-known folders and treats every folder as ordinary while this is null.
		/// </summary>
		private RootFolder? pstRootFolder;

		/// <summary>
		/// Top of the imported tree: the file's mail folder when it has one, otherwise the tree's
		/// real root.
		/// </summary>
		private Folder root;

		/// <summary>
		/// Wrapper around root handed out by GetFolders; its subfolders carry the Import and
		/// IsHidden choices that CanImport reads.
		/// </summary>
		private IPstImportFolder rootPstImportFolder;

		/// <summary>
		/// Created by GetItemsCount and not cleared by ClosePstFile, so the per-item decisions made
		/// while counting are still there when Import runs.
		/// </summary>
		private ImportFolderCache? cache;

		private readonly string fileName;

		private readonly global::OfficeSuite.Framework.ILogger logger;

		private readonly IImportPstContactFactory importPstContactFactory;

		private readonly IImportPstEventDatasetFactory importPstEventDatasetFactory;

		private readonly IImportPstMailMessageFactory importPstMailMessageFactory;

		/// <summary>
		/// Per-item-type cache shared by counting and importing. It holds, for each account folder,
		/// the set of ids already present, and for each PST node id, whether that item was judged
		/// importable.
		/// </summary>
		private abstract class ImportCacheBase
		{
			/// <summary>
			/// Filled lazily per account folder id by GetUids. Callers add ids to the returned set
			/// as they accept items, so the set grows during the run.
			/// </summary>
			protected readonly Dictionary<ulong, HashSet<string>> folderIdToUidsMap = new Dictionary<ulong, HashSet<string>>();

			protected readonly Dictionary<uint, bool> nidToCanImportMap = new Dictionary<uint, bool>();

			protected readonly PstImportContext context;

			public ImportCacheBase(PstImportContext context)
			{
				this.context = context;
			}

			/// <summary>
			/// Returns null when no decision has been recorded yet, which tells the caller to
			/// evaluate the item itself.
			/// </summary>
			public bool? GetCanImportNid(uint nid)
			{
				bool? result = null;
				if (nidToCanImportMap.TryGetValue(nid, out var value))
				{
					result = value;
				}
				return result;
			}

			/// <summary>
			/// Keeps the first value: a later call for the same node id with a different answer is
			/// ignored, so a decision made while counting still holds during import.
			/// </summary>
			public void AddCanImportNid(uint nid, bool canImport)
			{
				if (!nidToCanImportMap.ContainsKey(nid))
				{
					nidToCanImportMap.Add(nid, canImport);
				}
			}

			/// <summary>
			/// Must return the same set instance on every call for a folder id, so that ids added
			/// by callers are seen by later checks.
			/// </summary>
			public abstract HashSet<string> GetUids(ulong folderId);
		}

		private class MessageImportCache : ImportCacheBase
		{
			public MessageImportCache(PstImportContext context)
				: base(context)
			{
			}

			/// <summary>
			/// Loads the message ids already stored in the mail folder on the first call for that
			/// folder, then serves the cached set.
			/// </summary>
			public override HashSet<string> GetUids(ulong folderId)
			{
				if (!folderIdToUidsMap.ContainsKey(folderId))
				{
					HashSet<string> uids = new HashSet<string>(base.context.MailAccount.MailMessages.GetMessageIds(folderId));
					folderIdToUidsMap.Add(folderId, uids);
				}
				return folderIdToUidsMap[folderId];
			}
		}

		private class AppointmentImportCache : ImportCacheBase
		{
			public AppointmentImportCache(PstImportContext context)
				: base(context)
			{
			}

			/// <summary>
			/// Loads the component ids of the events already in the calendar folder on the first
			/// call for that folder, then serves the cached set.
			/// </summary>
			public override HashSet<string> GetUids(ulong folderId)
			{
				if (!folderIdToUidsMap.ContainsKey(folderId))
				{
					HashSet<string> uids = new HashSet<string>(base.context.CalendarAccount.Events.GetComponentIds(folderId));
					folderIdToUidsMap.Add(folderId, uids);
				}
				return folderIdToUidsMap[folderId];
			}
		}

		private class ContactImportCache : ImportCacheBase
		{
			public ContactImportCache(PstImportContext context)
				: base(context)
			{
			}

			/// <summary>
			/// Collects the component identifiers of the contacts already in the folder on the
			/// first call for that folder, then serves the cached set.
			/// </summary>
			public override HashSet<string> GetUids(ulong folderId)
			{
				if (!folderIdToUidsMap.ContainsKey(folderId))
				{
					HashSet<string> uids = new HashSet<string>(base.context.ContactsAccount.Contacts.GetByFolderId(folderId).Select((global::OfficeSuite.Contacts.Storage.Entities.Contact c) => c.ComponentIdentifier));
					folderIdToUidsMap.Add(folderId, uids);
				}
				return folderIdToUidsMap[folderId];
			}
		}

		/// <summary>
		/// Routes each lookup to the cache for the item type. Only Message, Appointment and Contact
		/// have entries, so any other type makes the dictionary indexer throw KeyNotFoundException.
		/// </summary>
		private class ImportFolderCache
		{
			private readonly Dictionary<MapiItemImportType, ImportCacheBase> mapiTypeToCacheMap = new Dictionary<MapiItemImportType, ImportCacheBase>();

			public ImportFolderCache(PstImportContext context)
			{
				mapiTypeToCacheMap.Add(MapiItemImportType.Message, new MessageImportCache(context));
				mapiTypeToCacheMap.Add(MapiItemImportType.Appointment, new AppointmentImportCache(context));
				mapiTypeToCacheMap.Add(MapiItemImportType.Contact, new ContactImportCache(context));
			}

			public HashSet<string> GetUids(MapiItemImportType mapiItemImportType, ulong folderId)
			{
				return mapiTypeToCacheMap[mapiItemImportType].GetUids(folderId);
			}

			public bool? GetCanImportNid(MapiItemImportType mapiItemImportType, uint nid)
			{
				return mapiTypeToCacheMap[mapiItemImportType].GetCanImportNid(nid);
			}

			public void AddCanImportNid(MapiItemImportType mapiItemImportType, uint nid, bool canImport)
			{
				mapiTypeToCacheMap[mapiItemImportType].AddCanImportNid(nid, canImport);
			}
		}

		/// <summary>
		/// Only stores the collaborators; the file is not opened until GetFolders, GetItemsCount or
		/// Import needs it.
		/// </summary>
		public PstImportService(string fileName, global::OfficeSuite.Framework.ILogger logger, IImportPstContactFactory importPstContactFactory, IImportPstEventDatasetFactory importPstEventDatasetFactory, IImportPstMailMessageFactory importPstMailMessageFactory)
		{
			this.fileName = fileName;
			this.logger = logger;
			this.importPstContactFactory = importPstContactFactory;
			this.importPstEventDatasetFactory = importPstEventDatasetFactory;
			this.importPstMailMessageFactory = importPstMailMessageFactory;
		}

		/// <summary>
		/// Opens the file on first use and returns the wrapped folder tree. The file stays open
		/// afterwards until Import closes it.
		/// </summary>
		public IPstImportFolder? GetFolders()
		{
			IPstImportFolder? result = null;
			if (OpenPstFile())
			{
				result = rootPstImportFolder;
			}
			return result;
		}

		/// <summary>
		/// The work sits inside try so that the file references are dropped even when cancellation
		/// or an error escapes.
		/// </summary>
		public void Import(PstImportContext context, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
		{
			logger.LogInfo("PstImportService.Import: executing...");
			try
			{
				if (OpenPstFile())
				{
					ImportInternal(context, progressReportObserver, cancellationToken);
					// Synchronization starts only when ImportInternal finished without throwing.
					// Its tasks are not awaited, so Import can return while they still run.
					RunSynchronizationIfNeeded(context);
				}
			}
			finally
			{
				ClosePstFile();
			}
			logger.LogInfo("PstImportService.Import: finished");
		}

		/// <summary>
		/// Does nothing more when a file is already open and returns true at once. Otherwise it
		/// reads the folder tree, treating the file as OST when the name ends in .ost in any letter
		/// case. It returns true unless reading throws.
		/// </summary>
		public bool OpenPstFile()
		{
			bool isOpen = pstFile != null;
			if (!isOpen)
			{
				pstFile = new XstFile(fileName);
				pstRootFolder = pstFile.ReadFolderTree(fileName.EndsWith(".ost", StringComparison.OrdinalIgnoreCase));
				root = pstRootFolder.MailFolder ?? pstRootFolder.Root;
				rootPstImportFolder = new PstImportFolder(root);
				isOpen = true;
			}
			return isOpen;
		}

		/// <summary>
		/// Drops the file and tree references only; the cache is left as it is.
		/// </summary>
		private void ClosePstFile()
		{
			pstFile = null;
			pstRootFolder = null;
			root = null;
			rootPstImportFolder = null;
		}

		/// <summary>
		/// Builds a new cache for this context before counting, replacing any earlier one, and
		/// returns 0 when no tree is available. GetFolders leaves the file open, so a following
		/// Import reuses it.
		/// </summary>
		public uint GetItemsCount(PstImportContext context, CancellationToken cancellationToken)
		{
			logger.LogInfo("PstImportService.GetItemsCount: executing");
			uint result = 0u;
			if (GetFolders() is PstImportFolder pstImportFolder)
			{
				cache = new ImportFolderCache(context);
				result = GetFolderItemsCount(context, pstImportFolder, string.Empty, cancellationToken);
			}
			return result;
		}

		/// <summary>
		/// Looks the folder up without creating it, so a folder not yet present in the account
		/// yields null and its items are counted without duplicate checks.
		/// </summary>
		private ulong? GetAccountFolderIdIfPresent(PstImportFolder pstImportFolder, string sourcePath, PstImportContext context)
		{
			IFolder? accountFolder = null;
			if (CanImport(context, pstImportFolder))
			{
				accountFolder = GetOrCreateAccountFolder(context, sourcePath, pstImportFolder, false);
			}
			return accountFolder?.Id;
		}

		/// <summary>
		/// Depth-first sum over the tree. A folder that cannot be imported adds nothing for its own
		/// items, but its subfolders are still visited, as in ImportFolder. Example: a skipped root
		/// with two importable subfolders holding 3 and 4 countable items gives 7.
		/// </summary>
		private uint GetFolderItemsCount(PstImportContext context, PstImportFolder importFolder, string sourcePath, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			uint itemsCount = 0u;
			if (CanImport(context, importFolder))
			{
				ulong? accountFolderIdIfPresent = GetAccountFolderIdIfPresent(importFolder, sourcePath, context);
				itemsCount = CountFolderItems(context, importFolder.Folder, accountFolderIdIfPresent, cancellationToken);
			}
			if (importFolder.HasSubfolders())
			{
				foreach (PstImportFolder subfolder in importFolder.GetSubfolders())
				{
					string subfolderSourcePath = BuildSourcePath(context, sourcePath, subfolder);
					itemsCount += GetFolderItemsCount(context, subfolder, subfolderSourcePath, cancellationToken);
				}
			}
			return itemsCount;
		}

		/// <summary>
		/// Counts only messages, appointments and contacts that pass the same checks ImportItem
		/// uses. Those checks record their answers in the cache by node id, and import later reuses
		/// them.
		/// </summary>
		private uint CountFolderItems(PstImportContext context, global::XstReader.Folder folder, ulong? accountFolderId, CancellationToken cancellationToken)
		{
			uint itemsCount = 0u;
			// Null when reading ran out of memory; such a folder counts as empty.
			List<MapiItem> items = ReadItems(folder);
			if (items != null && items.Any())
			{
				for (int i = 0; i < items.Count; i++)
				{
					cancellationToken.ThrowIfCancellationRequested();
					MapiItem item = items[i];
					MapiItemImportType importType = GetImportType(item);
					if (importType == MapiItemImportType.Message)
					{
						if (CanImportMessage(context, item, accountFolderId))
						{
							itemsCount++;
						}
					}
					else if (importType == MapiItemImportType.Appointment)
					{
						if (CanImportAppointment(context, item, accountFolderId))
						{
							itemsCount++;
						}
					}
					else if (importType == MapiItemImportType.Contact && CanImportContact(context, item, accountFolderId))
					{
						itemsCount++;
					}
				}
			}
			return itemsCount;
		}

		/// <summary>
		/// Starts the walk at the tree root with an empty source path, which maps to the top of
		/// each account.
		/// </summary>
		private void ImportInternal(PstImportContext context, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
		{
			if (GetFolders() is PstImportFolder source)
			{
				ImportFolder(context, string.Empty, source, progressReportObserver, cancellationToken);
			}
		}

		/// <summary>
		/// Imports the folder's own items when it maps to an account folder, then recurses into
		/// subfolders in every case, so an excluded parent does not hide its children. Cancellation
		/// is checked before the folder, before reading items, for each item and before the
		/// recursion.
		/// </summary>
		private void ImportFolder(PstImportContext context, string sourcePath, PstImportFolder source, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			IFolder? accountFolder = null;
			if (CanImport(context, source))
			{
				accountFolder = GetOrCreateAccountFolder(context, sourcePath, source);
			}
			if (accountFolder != null)
			{
				cancellationToken.ThrowIfCancellationRequested();
				logger.LogInfo($"PstImportService.ImportFolder: importing from folder '{source.DisplayName}', items: {source.Folder.ContentCount}");
				List<MapiItem> items = ReadItems(source.Folder);
				if (items?.Count > 0)
				{
					for (int i = 0; i < items.Count; i++)
					{
						cancellationToken.ThrowIfCancellationRequested();
						ImportItem(context, accountFolder, items[i], progressReportObserver, cancellationToken);
					}
				}
			}
			cancellationToken.ThrowIfCancellationRequested();
			if (source.HasSubfolders())
			{
				foreach (PstImportFolder subfolder in source.GetSubfolders())
				{
					// The child's path extends the parent's path, so nested PST folders map to
					// nested account folders.
					string subfolderSourcePath = BuildSourcePath(context, sourcePath, subfolder);
					ImportFolder(context, subfolderSourcePath, subfolder, progressReportObserver, cancellationToken);
				}
			}
		}

		/// <summary>
		/// Appends the folder name to the parent path with a backslash. A special folder takes the
		/// name of the matching account folder instead of its PST display name; when no such
		/// account folder is found, the display name is used. Example: parent path 'Archive' and a
		/// folder named '2020' give 'Archive\2020'; an empty parent gives just '2020'.
		/// </summary>
		private string BuildSourcePath(PstImportContext context, string sourcePath, PstImportFolder pstImportFolder)
		{
			SpecialFolderType? specialFolderType = DetermineSpecialFolderType(pstImportFolder.Folder);
			string name;
			if (!specialFolderType.HasValue)
			{
				name = pstImportFolder.DisplayName;
			}
			else
			{
				IFolder accountFolder = GetAccountFolder(context, specialFolderType.Value);
				name = accountFolder?.Name;
			}
			name = name ?? pstImportFolder.DisplayName;
			if (!string.IsNullOrEmpty(sourcePath))
			{
				return sourcePath + "\\" + name;
			}
			return name;
		}

		/// <summary>
		/// True only when the folder is selected for import, is not hidden, and its type is enabled
		/// in the context.
		/// </summary>
		private bool CanImport(PstImportContext context, PstImportFolder source)
		{
			bool result = false;
			bool isImportableFolder = IsImportableFolder(context, source.FolderType);
			if ((source.Import && !source.IsHidden) && isImportableFolder)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Resolves the account folder in order. First it takes the account's matching special
		/// folder. For a mail folder at the top (empty path) the inbox lookup replaces that result.
		/// Failing both, the folder is found by path, or created when allowed. Configuration,
		/// Outlook home page and journal containers then return null, so their items are skipped.
		/// </summary>
		private IFolder? GetOrCreateAccountFolder(PstImportContext context, string sourcePath, PstImportFolder source, bool createFolderSubTreeIfNeeded = true)
		{
			IFolder? accountFolder = null;
			FolderType folderType = source.FolderType;
			SpecialFolderType? specialFolderType = DetermineSpecialFolderType(source.Folder);
			if (specialFolderType.HasValue)
			{
				accountFolder = GetAccountFolder(context, specialFolderType.Value);
			}
			if (folderType == FolderType.Mail && string.IsNullOrEmpty(sourcePath))
			{
				accountFolder = GetAccountFolder(context, SpecialFolderType.Inbox);
			}
			if (accountFolder == null)
			{
				// The source path is split back into names. An empty path gives an empty array,
				// which resolves to the start or root folder itself.
				accountFolder = GetAccountFolder(context, folderType, sourcePath.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries), createFolderSubTreeIfNeeded);
			}
			if (!string.IsNullOrEmpty(source.Folder.ContainerClass) || folderType == FolderType.Mail)
			{
				// Compared ignoring case. Returning null here skips only this folder's items,
				// because ImportFolder still recurses into its subfolders.
				if (!string.IsNullOrEmpty(source.Folder.ContainerClass) && (source.Folder.ContainerClass.Equals("IPF.Configuration", StringComparison.OrdinalIgnoreCase) || source.Folder.ContainerClass.Equals("IPF.Note.OutlookHomepage", StringComparison.OrdinalIgnoreCase) || source.Folder.ContainerClass.Equals("IPF.Journal", StringComparison.OrdinalIgnoreCase)))
				{
					accountFolder = null;
				}
			}
			return accountFolder;
		}

		/// <summary>
		/// Reads a folder's item list. An OutOfMemoryException is logged and turned into null,
		/// which both callers treat as an empty folder.
		/// </summary>
		private List<MapiItem>? ReadItems(global::XstReader.Folder folder)
		{
			List<MapiItem> items = null;
			try
			{
				return pstFile.ReadItems(folder);
			}
			catch (OutOfMemoryException exception)
			{
				logger.LogError(exception);
				return items;
			}
		}

		/// <summary>
		/// Maps the item's message class to an import type by exact match; tasks and configuration
		/// items match by prefix. Listed non-content classes give None, and any other class,
		/// including a null or empty one, is treated as a message. Example: 'IPM.Note.SMIME'
		/// matches nothing listed and is imported as a message.
		/// </summary>
		private MapiItemImportType GetImportType(MapiItem item)
		{
			MapiItemImportType mapiItemImportType = MapiItemImportType.None;
			if (item.MessageClass == "IPM.Note")
			{
				return MapiItemImportType.Message;
			}
			if (item.MessageClass == "IPM.Appointment")
			{
				return MapiItemImportType.Appointment;
			}
			if (item.MessageClass != null && item.MessageClass.StartsWith("IPM.Task"))
			{
				return MapiItemImportType.Task;
			}
			if (item.MessageClass == "IPM.Contact")
			{
				return MapiItemImportType.Contact;
			}
			if (item.MessageClass == "IPM.DistList")
			{
				return MapiItemImportType.DistributionList;
			}
			if (item.MessageClass == "IPM.StickyNote")
			{
				return MapiItemImportType.Note;
			}
			if (!string.IsNullOrEmpty(item.MessageClass) && (item.MessageClass.StartsWith("IPM.Configuration") || item.MessageClass == "IPM.Microsoft.ContactLink.TimeStamp" || item.MessageClass == "IPM.Network" || item.MessageClass == "IPM.AbchPerson" || item.MessageClass == "IPM.Activity" || item.MessageClass == "IPM.Microsoft.FolderDesign.NamedView"))
			{
				return mapiItemImportType;
			}
			return MapiItemImportType.Message;
		}

		/// <summary>
		/// Dispatches one item by its type. Any failure other than cancellation is logged and
		/// swallowed, so one bad item does not stop the import.
		/// </summary>
		private void ImportItem(PstImportContext context, IFolder accountFolder, MapiItem item, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
		{
			if (pstFile == null)
			{
				throw new ArgumentNullException("pstFile");
			}
			cancellationToken.ThrowIfCancellationRequested();
			try
			{
				MapiItemImportType importType = GetImportType(item);
				if (importType == MapiItemImportType.Message)
				{
					if (CanImportMessage(context, item, accountFolder.Id))
					{
						ImportMessage(item, context, accountFolder, progressReportObserver);
					}
				}
				else if (importType == MapiItemImportType.Appointment)
				{
					if (context.ImportEvents && context.CalendarAccount != null)
					{
						IFolder folder = accountFolder;
						// With this option, events for a CalDav account all go to its default
						// calendar, and the duplicate check then runs against that folder instead
						// of accountFolder.
						if (context.ImportAllCalendarsAndContactsIntoDefaultFolder && context.CalendarAccount.ProtocolType == global::OfficeSuite.Organizer.Common.Enums.ProtocolType.CalDav)
						{
							folder = context.CalendarAccount.Folders.GetDefaultFolder();
						}
						if (CanImportAppointment(context, item, folder.Id))
						{
							// Full details, including the GUID-mapped properties, are read only
							// here, after the check has passed.
							global::XstReader.PstAppointment appointment = new global::XstReader.PstAppointment(item, pstFile);
							pstFile.ReadItemDetails(appointment, global::XstReader.PstAppointment.Mappers, global::XstReader.PstAppointment.GuidMappers);
							global::OfficeSuite.Calendar.Storage.Data.EventDataset eventDataset = importPstEventDatasetFactory.Create(appointment);
							context.CalendarAccount!.Events.ImportEvents(new List<global::OfficeSuite.Calendar.Storage.Data.EventDataset> { eventDataset }, folder.Id, ImportOptions.DoNotImportDuplicates, progressReportObserver, false);
							// Flags the calendar account for client-to-server sync once Import
							// finishes.
							context.EventsImported = true;
						}
					}
				}
				else if (importType == MapiItemImportType.Task)
				{
					if (context.ImportTasks)
					{
					}
				}
				else if (importType == MapiItemImportType.Contact)
				{
					if (context.ImportContacts && context.ContactsAccount != null)
					{
						IFolder contactFolder = accountFolder;
						// Same default-folder rule for CardDav contacts accounts.
						if (context.ImportAllCalendarsAndContactsIntoDefaultFolder && context.ContactsAccount.ProtocolType == global::OfficeSuite.Organizer.Common.Enums.ProtocolType.CardDav)
						{
							contactFolder = context.ContactsAccount.Folders.GetDefaultFolder();
						}
						if (CanImportContact(context, item, contactFolder.Id))
						{
							global::XstReader.PstContact contact = new global::XstReader.PstContact(item, pstFile);
							pstFile.ReadItemDetails(contact, global::XstReader.PstContact.Mappers, null);
							global::OfficeSuite.Contacts.Storage.Entities.Contact importedContact = importPstContactFactory.Create(contact);
							context.ContactsAccount.Contacts.ImportContacts(new global::OfficeSuite.Contacts.Storage.Entities.Contact[1] { importedContact }, contactFolder.Id, ImportOptions.ReplaceDuplicates, progressReportObserver, false);
							// Flags the contacts account for sync once Import finishes.
							context.ContactsImported = true;
						}
					}
				}
				else if (importType == MapiItemImportType.DistributionList)
				{
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown so the walk stops; the general catch below would
				// otherwise absorb it.
				throw;
			}
			catch (Exception exception)
			{
				logger.LogError(exception);
			}
		}

		/// <summary>
		/// Reuses a decision already recorded for the message's node id when there is one.
		/// Otherwise, when the account folder is known, it reads only the message-id properties and
		/// checks the Message-ID against the folder's cached ids, adding accepted ids to that set.
		/// Messages without a Message-ID, or with no account folder yet, are accepted. The answer
		/// is stored for the node even when it is false.
		/// </summary>
		private bool CanImportMessage(PstImportContext context, MapiItem item, ulong? accountFolderId)
		{
			bool result = false;
			if (context.ImportMessages && context.MailAccount != null)
			{
				bool? canImportNid = cache.GetCanImportNid(MapiItemImportType.Message, item.Nid.dwValue);
				if (canImportNid.HasValue)
				{
					result = canImportNid.Value;
				}
				else if (accountFolderId.HasValue)
				{
					global::XstReader.PstMessage message = new global::XstReader.PstMessage(item, pstFile, false, true);
					pstFile.ReadItemDetails(message, global::XstReader.PstMessage.MessageIdMappers, null);
					// Strips the angle brackets before comparing. Example: '<a1@host>' becomes
					// 'a1@host'.
					string internetMessageId = message.InternetMessageId?.TrimStart('<')?.TrimEnd('>');
					if (!string.IsNullOrEmpty(internetMessageId))
					{
						HashSet<string> uids = cache.GetUids(MapiItemImportType.Message, accountFolderId.Value);
						if (context.MailAccount.MailMessages.GetMessageIdsForImport(uids, new List<string> { internetMessageId }, accountFolderId.Value).Contains(internetMessageId))
						{
							result = true;
							// After this, a second PST message with the same id in this folder is
							// checked against a set that already holds it.
							uids.Add(internetMessageId);
						}
					}
					else
					{
						result = true;
					}
				}
				else
				{
					result = true;
				}
			}
			// Because the first stored value wins, a message accepted while counting stays
			// accepted during import, even though its id is now in the set.
			cache.AddCanImportNid(MapiItemImportType.Message, item.Nid.dwValue, result);
			return result;
		}

		/// <summary>
		/// Reads the full message only at this point and imports it into the resolved folder as a
		/// one-element batch. It then sets MessagesImported so the mail account is synchronized.
		/// </summary>
		private void ImportMessage(MapiItem item, PstImportContext context, IFolder accountFolder, IProgressReportObserver progressReportObserver)
		{
			global::XstReader.PstMessage message = new global::XstReader.PstMessage(item, pstFile, false, true);
			pstFile.ReadItemDetails(message, global::XstReader.PstMessage.Mappers, null);
			global::OfficeSuite.Mail.Storage.Entities.MailMessageSummary mailMessageSummary = importPstMailMessageFactory.Create(message);
			context.MailAccount!.MailMessages.ImportMessages(new List<global::OfficeSuite.Mail.Storage.Entities.MailMessageSummary> { mailMessageSummary }, accountFolder.Id, progressReportObserver);
			context.MessagesImported = true;
		}

		/// <summary>
		/// Same scheme as CanImportMessage, keyed on the appointment's UID. Appointments without a
		/// UID, or without a known calendar folder, are accepted.
		/// </summary>
		private bool CanImportAppointment(PstImportContext context, MapiItem item, ulong? accountFolderId)
		{
			bool result = false;
			if (context.ImportEvents && context.CalendarAccount != null)
			{
				bool? canImportNid = cache.GetCanImportNid(MapiItemImportType.Appointment, item.Nid.dwValue);
				if (canImportNid.HasValue)
				{
					result = canImportNid.Value;
				}
				else if (accountFolderId.HasValue)
				{
					global::XstReader.PstAppointment appointment = new global::XstReader.PstAppointment(item, pstFile);
					// An empty set of plain property getters means only the GUID-mapped
					// component-id properties are read.
					pstFile.ReadItemDetails(appointment, new global::XstReader.PropertyGetters<global::XstReader.PstAppointment>(), global::XstReader.PstAppointment.ComponentIdGuidMappers);
					string uid = appointment.Uid;
					if (!string.IsNullOrEmpty(uid))
					{
						HashSet<string> uids = cache.GetUids(MapiItemImportType.Appointment, accountFolderId.Value);
						if (context.CalendarAccount.Events.GetComponentIdsForImport(uids, new List<string> { uid }, accountFolderId.Value, ImportOptions.DoNotImportDuplicates).Contains(uid))
						{
							result = true;
							// After this, a later appointment with the same UID in this folder is
							// checked against a set that already holds it.
							uids.Add(uid);
						}
					}
					else
					{
						result = true;
					}
				}
				else
				{
					result = true;
				}
			}
			cache.AddCanImportNid(MapiItemImportType.Appointment, item.Nid.dwValue, result);
			return result;
		}

		/// <summary>
		/// Accepts every contact whenever contact import is enabled and a contacts account exists.
		/// The node-id cache and the folder id are not consulted; duplicate handling is left to the
		/// ImportContacts call.
		/// </summary>
		private bool CanImportContact(PstImportContext context, MapiItem item, ulong? accountFolderId)
		{
			bool result = false;
			if (context.ImportContacts && context.ContactsAccount != null)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Note folders are never imported. Folder types not listed here are allowed.
		/// </summary>
		private bool IsImportableFolder(PstImportContext context, FolderType type)
		{
			switch (type)
			{
			case FolderType.Mail:
				return context.ImportMessages;
			case FolderType.Contact:
				return context.ImportContacts;
			case FolderType.Event:
				return context.ImportEvents;
			case FolderType.Task:
				return context.ImportTasks;
			case FolderType.Note:
				return false;
			default:
				return true;
			}
		}

		/// <summary>
		/// Compares the folder with each well-known folder of the file in a fixed order. Every test
		/// runs, so if one folder matches several of them the last match wins (Sent over Inbox, for
		/// example). Returns null when no tree is loaded or nothing matches.
		/// </summary>
		private SpecialFolderType? DetermineSpecialFolderType(global::XstReader.Folder folder)
		{
			SpecialFolderType? result = null;
			if (pstRootFolder != null)
			{
				global::XstReader.Folder inboxFolder = pstRootFolder.InboxFolder;
				if (inboxFolder != null && inboxFolder.Equals(folder))
				{
					result = SpecialFolderType.Inbox;
				}
				global::XstReader.Folder appointmentFolder = pstRootFolder.AppointmentFolder;
				if (appointmentFolder != null && appointmentFolder.Equals(folder))
				{
					result = SpecialFolderType.DefaultCalendar;
				}
				global::XstReader.Folder contactFolder = pstRootFolder.ContactFolder;
				if (contactFolder != null && contactFolder.Equals(folder))
				{
					result = SpecialFolderType.DefaultContacts;
				}
				global::XstReader.Folder taskFolder = pstRootFolder.TaskFolder;
				if (taskFolder != null && taskFolder.Equals(folder))
				{
					result = SpecialFolderType.DefaultTasks;
				}
				global::XstReader.Folder draftsFolder = pstRootFolder.DraftsFolder;
				if (draftsFolder != null && draftsFolder.Equals(folder))
				{
					result = SpecialFolderType.Drafts;
				}
				global::XstReader.Folder outboxFolder = pstRootFolder.OutboxFolder;
				if (outboxFolder != null && outboxFolder.Equals(folder))
				{
					result = SpecialFolderType.Outbox;
				}
				global::XstReader.Folder trashFolder = pstRootFolder.TrashFolder;
				if (trashFolder != null && trashFolder.Equals(folder))
				{
					result = SpecialFolderType.Trash;
				}
				global::XstReader.Folder sentMailFolder = pstRootFolder.SentMailFolder;
				if (sentMailFolder != null && sentMailFolder.Equals(folder))
				{
					result = SpecialFolderType.Sent;
				}
			}
			return result;
		}

		/// <summary>
		/// Works only when no start mail folder is set; with one, it returns null and the caller
		/// falls back to a path lookup under that folder. Mail folders are found by their role,
		/// calendar and contacts use the account default, tasks have none, and other types throw
		/// NotSupportedException.
		/// </summary>
		private IFolder? GetAccountFolder(PstImportContext context, SpecialFolderType specialFolderType)
		{
			IFolder result = null;
			if (context.StartMailFolderId == 0L)
			{
				IMailAccount mailAccount = context.MailAccount;
				ICalendarAccount calendarAccount = context.CalendarAccount;
				IContactsAccount contactsAccount = context.ContactsAccount;
				switch (specialFolderType)
				{
				case SpecialFolderType.Inbox:
					result = mailAccount.Folders.GetAllFolders().Where((global::OfficeSuite.Mail.Storage.Entities.Folder f) => f.IsInbox()).FirstOrDefault();
					break;
				case SpecialFolderType.Outbox:
					result = mailAccount.Folders.GetAllFolders().Where((global::OfficeSuite.Mail.Storage.Entities.Folder f) => f.IsOutbox()).FirstOrDefault();
					break;
				case SpecialFolderType.Sent:
					result = mailAccount.Folders.GetAllFolders().Where((global::OfficeSuite.Mail.Storage.Entities.Folder f) => f.IsSent()).FirstOrDefault();
					break;
				case SpecialFolderType.Trash:
					result = mailAccount.Folders.GetAllFolders().Where((global::OfficeSuite.Mail.Storage.Entities.Folder f) => f.IsTrash()).FirstOrDefault();
					break;
				case SpecialFolderType.Drafts:
					result = mailAccount.Folders.GetAllFolders().Where((global::OfficeSuite.Mail.Storage.Entities.Folder f) => f.IsDrafts()).FirstOrDefault();
					break;
				case SpecialFolderType.DefaultCalendar:
					result = calendarAccount.Folders.GetDefaultFolder();
					break;
				case SpecialFolderType.DefaultContacts:
					result = contactsAccount.Folders.GetDefaultFolder();
					break;
				case SpecialFolderType.DefaultTasks:
					result = null;
					break;
				default:
					throw new NotSupportedException();
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves a path under the account of the given type and, when allowed, creates the
		/// missing folders. A found folder that cannot take items is not used: the last path
		/// element is renamed to a free 'name (n)' variant, and that folder is created instead.
		/// Types other than mail, contact and event throw NotSupportedException.
		/// </summary>
		private IFolder? GetAccountFolder(PstImportContext context, FolderType folderType, string[]? path, bool createFolderSubTreeIfNeeded)
		{
			IFolder result = null;
			if (folderType == FolderType.Mail)
			{
				IMailAccount mailAccount = context.MailAccount;
				if (mailAccount != null)
				{
					List<global::OfficeSuite.Mail.Storage.Entities.Folder> mailFolders = mailAccount.Folders.GetAllFolders().ToList();
					// Mail paths start at the account root, or at the chosen folder when
					// StartMailFolderId is set.
					IFolder startFolder = ((context.StartMailFolderId == 0) ? mailFolders.Where((global::OfficeSuite.Mail.Storage.Entities.Folder f) => f.IsRoot).FirstOrDefault() : mailFolders.Where((global::OfficeSuite.Mail.Storage.Entities.Folder f) => f.Id == context.StartMailFolderId).FirstOrDefault());
					result = GetAccountFolderByPath(startFolder, mailFolders, path);
					if (result != null && IsReadOnlyFolder(result))
					{
						// Rewrites path in place, so the following create and lookup use the new
						// name.
						FindAndUpdatePathWithAvailableFolderName(result.Name, startFolder, mailFolders, path);
						result = null;
					}
					if (result == null && createFolderSubTreeIfNeeded)
					{
						if (CreateFolderSubTreeIfNeeded(startFolder, path, folderType, context))
						{
							// Creating folders counts as a change, so the mail account is
							// synchronized even if no message follows.
							context.MessagesImported = true;
						}
						// Reloaded because the list read above does not contain the folders just
						// created.
						mailFolders = mailAccount.Folders.GetAllFolders().ToList();
						result = GetAccountFolderByPath(startFolder, mailFolders, path);
					}
				}
			}
			else if (folderType == FolderType.Contact)
			{
				IContactsAccount contactsAccount = context.ContactsAccount;
				if (contactsAccount != null)
				{
					// With this option a CardDav account receives everything in its default
					// folder, and the PST path is ignored.
					if (context.ImportAllCalendarsAndContactsIntoDefaultFolder && contactsAccount.ProtocolType == global::OfficeSuite.Organizer.Common.Enums.ProtocolType.CardDav)
					{
						result = contactsAccount.Folders.GetDefaultFolder();
					}
					else
					{
						List<global::OfficeSuite.Contacts.Storage.Entities.Folder> contactFolders = contactsAccount.Folders.GetAllFolders().ToList();
						IFolder contactsRootFolder = contactFolders.Where((global::OfficeSuite.Contacts.Storage.Entities.Folder f) => f.IsRoot).FirstOrDefault();
						result = GetAccountFolderByPath(contactsRootFolder, contactFolders, path);
						if (result != null && IsReadOnlyFolder(result))
						{
							FindAndUpdatePathWithAvailableFolderName(result.Name, contactsRootFolder, contactFolders, path);
							result = null;
						}
						if (result == null && createFolderSubTreeIfNeeded)
						{
							if (CreateFolderSubTreeIfNeeded(contactsRootFolder, path, folderType, context))
							{
								context.ContactsImported = true;
							}
							contactFolders = contactsAccount.Folders.GetAllFolders().ToList();
							result = GetAccountFolderByPath(contactsRootFolder, contactFolders, path);
						}
					}
				}
			}
			else if (folderType == FolderType.Event)
			{
				ICalendarAccount calendarAccount = context.CalendarAccount;
				if (calendarAccount != null)
				{
					// Same default-folder rule for CalDav calendars.
					if (context.ImportAllCalendarsAndContactsIntoDefaultFolder && calendarAccount.ProtocolType == global::OfficeSuite.Organizer.Common.Enums.ProtocolType.CalDav)
					{
						result = calendarAccount.Folders.GetDefaultFolder();
					}
					else
					{
						IReadOnlyList<global::OfficeSuite.Calendar.Storage.Entities.Folder> folders = calendarAccount.Folders.GetFolders();
						IFolder calendarRootFolder = folders.Where((global::OfficeSuite.Calendar.Storage.Entities.Folder f) => f.IsRoot).FirstOrDefault();
						result = GetAccountFolderByPath(calendarRootFolder, folders, path);
						if (result != null && IsReadOnlyFolder(result))
						{
							FindAndUpdatePathWithAvailableFolderName(result.Name, calendarRootFolder, folders, path);
							result = null;
						}
						if (result == null && createFolderSubTreeIfNeeded)
						{
							if (CreateFolderSubTreeIfNeeded(calendarRootFolder, path, folderType, context))
							{
								context.EventsImported = true;
							}
							folders = calendarAccount.Folders.GetFolders();
							result = GetAccountFolderByPath(calendarRootFolder, folders, path);
						}
					}
				}
			}
			else
			{
				throw new NotSupportedException();
			}
			return result;
		}

		/// <summary>
		/// Walks path from root one level at a time, reusing a visible child with the same name
		/// (ignoring case) and creating the rest. Example: with 'Archive' present and path
		/// ['Archive', '2020'], only '2020' is created under it. Returns true when at least one
		/// folder was created. If the account for folderType is missing, every step is skipped.
		/// </summary>
		private bool CreateFolderSubTreeIfNeeded(IFolder root, string[] path, FolderType folderType, PstImportContext context)
		{
			bool result = false;
			IFolder currentFolder = root;
			for (int i = 0; i < path.Length; i++)
			{
				string folderName = path[i];
				if (folderType == FolderType.Contact)
				{
					IContactsAccount contactsAccount = context.ContactsAccount;
					if (contactsAccount == null)
					{
						continue;
					}
					global::OfficeSuite.Contacts.Storage.Entities.Folder folder = contactsAccount.Folders.GetAllFolders().Where((global::OfficeSuite.Contacts.Storage.Entities.Folder f) => f.ParentFolderId == currentFolder.Id && string.Compare(f.Name, folderName, StringComparison.InvariantCultureIgnoreCase) == 0 && !f.FolderFlags.HasFlag(FolderFlags.Hidden)).FirstOrDefault();
					if (folder == null)
					{
						ulong folderId = contactsAccount.Folders.CreateNewFolder(folderName, currentFolder.Id);
						folder = contactsAccount.Folders.GetFolder(folderId);
						result = true;
					}
					currentFolder = folder;
				}
				else if (folderType == FolderType.Event)
				{
					ICalendarAccount calendarAccount = context.CalendarAccount;
					if (calendarAccount == null)
					{
						continue;
					}
					global::OfficeSuite.Calendar.Storage.Entities.Folder calendarFolder = calendarAccount.Folders.GetFolders().Where((global::OfficeSuite.Calendar.Storage.Entities.Folder f) => f.ParentFolderId == currentFolder.Id && string.Compare(f.Name, folderName, StringComparison.InvariantCultureIgnoreCase) == 0 && !f.FolderFlags.HasFlag(FolderFlags.Hidden)).FirstOrDefault();
					if (calendarFolder == null)
					{
						// New calendars get the next color from AppealingColors.
						global::OfficeSuite.Calendar.Storage.Entities.Folder newCalendarFolder = calendarAccount.Folders.CreateNewFolder(folderName, currentFolder.Id, AppealingColors.NextColor);
						calendarFolder = calendarAccount.Folders.GetFolder(newCalendarFolder.Id);
						result = true;
					}
					currentFolder = calendarFolder;
				}
				else
				{
					if (folderType != FolderType.Mail)
					{
						continue;
					}
					IMailAccount mailAccount = context.MailAccount;
					if (mailAccount == null)
					{
						continue;
					}
					global::OfficeSuite.Mail.Storage.Entities.Folder mailFolder = mailAccount.Folders.GetAllFolders().Where((global::OfficeSuite.Mail.Storage.Entities.Folder f) => f.ParentFolderId == currentFolder.Id && string.Compare(f.Name, folderName, StringComparison.InvariantCultureIgnoreCase) == 0 && !f.FolderFlags.HasFlag(FolderFlags.Hidden)).FirstOrDefault();
					if (mailFolder == null)
					{
						ulong newMailFolderId = mailAccount.Folders.CreateNewFolder(folderName, currentFolder.Id);
						mailFolder = mailAccount.Folders.GetFolder(newMailFolderId);
						result = true;
					}
					currentFolder = mailFolder;
				}
			}
			return result;
		}

		/// <summary>
		/// Replaces the last element of path with 'folderName (1)', then '(2)' and so on, until no
		/// visible folder exists at that path in the given list. Example: with 'Calendar (1)'
		/// already present, the path ends as 'Calendar (2)'. path must hold at least one element.
		/// </summary>
		private void FindAndUpdatePathWithAvailableFolderName(string folderName, IFolder root, IReadOnlyList<IFolder> folders, string[] path)
		{
			int suffixNumber = 1;
			IFolder existingFolder;
			do
			{
				path[path.Length - 1] = $"{folderName} ({suffixNumber})";
				existingFolder = GetAccountFolderByPath(root, folders, path);
				suffixNumber++;
			}
			while (existingFolder != null);
		}

		/// <summary>
		/// Calendar folders count as read-only when events cannot be created, mail folders when
		/// flagged NoSelect or NonExistent, and contact folders by their own flag. Any other folder
		/// type counts as writable.
		/// </summary>
		private bool IsReadOnlyFolder(IFolder folder)
		{
			bool result = false;
			if (folder is global::OfficeSuite.Calendar.Storage.Entities.Folder calendarFolder)
			{
				result = !calendarFolder.CanCreateEvents();
			}
			else if (folder is global::OfficeSuite.Mail.Storage.Entities.Folder mailFolder)
			{
				result = mailFolder.FolderAttributes.HasFlag(MailFolderAttributes.NoSelect) || mailFolder.FolderAttributes.HasFlag(MailFolderAttributes.NonExistent);
			}
			else if (folder is global::OfficeSuite.Contacts.Storage.Entities.Folder contactFolder)
			{
				result = contactFolder.IsReadOnly;
			}
			return result;
		}

		/// <summary>
		/// Each account is synchronized only if items or folders were added to it during this
		/// import. The returned tasks are started but not awaited.
		/// </summary>
		private void RunSynchronizationIfNeeded(PstImportContext context)
		{
			if (context.ContactsImported && context.ContactsAccount != null)
			{
				context.ContactsAccount.Commands.SyncClientToServerAsync().Forget(logger);
			}
			if (context.EventsImported && context.CalendarAccount != null)
			{
				context.CalendarAccount.Commands.SyncClientToServerAsync().Forget(logger);
			}
			if (context.MessagesImported && context.MailAccount != null)
			{
				RunMailSynchronizationAsync(context.MailAccount, ExecutionPriority.Background, CancellationToken.None).Forget(logger);
			}
		}

		/// <summary>
		/// Runs the queued mail commands and the dirty-folder upload at the same time, and
		/// completes when both have finished.
		/// </summary>
		private Task RunMailSynchronizationAsync(IMailAccount mailAccount, ExecutionPriority executionPriority, CancellationToken cancellationToken)
		{
			List<Task> tasks = new List<Task>();
			tasks.Add(mailAccount.ExecuteCommandsQueueAsync(executionPriority, cancellationToken));
			tasks.Add(mailAccount.SyncDirtyFoldersClientToServerAsync(executionPriority, cancellationToken));
			return Task.WhenAll(tasks);
		}

		/// <summary>
		/// Follows path one name per level from root and returns the folder at the last element, or
		/// null as soon as a level is missing. An empty path returns root itself. Example:
		/// ['Archive', '2020'] with only 'Archive' present returns null.
		/// </summary>
		private IFolder? GetAccountFolderByPath(IFolder root, IReadOnlyList<IFolder> folders, string[] path)
		{
			IFolder result = null;
			IFolder parentFolder = root;
			if (path.Length == 0)
			{
				result = root;
			}
			else
			{
				for (int i = 0; i < path.Length; i++)
				{
					string currentFolderName = path[i];
					// Names are matched ignoring case, and hidden folders are skipped, so a hidden
					// folder with the wanted name is treated as absent.
					IFolder childFolder = folders.Where((IFolder f) => f.ParentFolderId == parentFolder.Id && string.Compare(f.Name, currentFolderName, StringComparison.InvariantCultureIgnoreCase) == 0 && !f.FolderFlags.HasFlag(FolderFlags.Hidden)).FirstOrDefault();
					if (childFolder == null)
					{
						break;
					}
					if (i == path.Length - 1)
					{
						result = childFolder;
					}
					else
					{
						parentFolder = childFolder;
					}
				}
			}
			return result;
		}
	}
}
