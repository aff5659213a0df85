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
		private XstFile? pstFile;

		private RootFolder? pstRootFolder;

		private Folder root;

		private IPstImportFolder rootPstImportFolder;

		private ImportFolderCache? cache;

		private readonly string fileName;

		private readonly global::OfficeSuite.Framework.ILogger logger;

		private readonly IImportPstContactFactory importPstContactFactory;

		private readonly IImportPstEventDatasetFactory importPstEventDatasetFactory;

		private readonly IImportPstMailMessageFactory importPstMailMessageFactory;

		private abstract class ImportCacheBase
		{
			protected readonly Dictionary<ulong, HashSet<string>> folderIdToUidsMap = new Dictionary<ulong, HashSet<string>>();

			protected readonly Dictionary<uint, bool> nidToCanImportMap = new Dictionary<uint, bool>();

			protected readonly PstImportContext context;

			public ImportCacheBase(PstImportContext context)
			{
				this.@context = context;
			}

			public bool? GetCanImportNid(uint nid)
			{
				bool? result = null;
				if (nidToCanImportMap.TryGetValue(nid, out var value))
				{
					result = value;
				}
				return result;
			}

			public void AddCanImportNid(uint nid, bool canImport)
			{
				if (!nidToCanImportMap.ContainsKey(nid))
				{
					nidToCanImportMap.Add(nid, canImport);
				}
			}

			public abstract HashSet<string> GetUids(ulong folderId);
		}

		private class MessageImportCache : ImportCacheBase
		{
			public MessageImportCache(PstImportContext context)
				: base(context)
			{
			}

			public override HashSet<string> GetUids(ulong folderId)
			{
				if (!folderIdToUidsMap.ContainsKey(folderId))
				{
					HashSet<string> hashSet = new HashSet<string>(base.context.MailAccount.MailMessages.GetMessageIds(folderId));
					folderIdToUidsMap.Add(folderId, hashSet);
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

			public override HashSet<string> GetUids(ulong folderId)
			{
				if (!folderIdToUidsMap.ContainsKey(folderId))
				{
					HashSet<string> hashSet = new HashSet<string>(base.context.CalendarAccount.Events.GetComponentIds(folderId));
					folderIdToUidsMap.Add(folderId, hashSet);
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

			public override HashSet<string> GetUids(ulong folderId)
			{
				if (!folderIdToUidsMap.ContainsKey(folderId))
				{
					HashSet<string> hashSet = new HashSet<string>(base.context.ContactsAccount.Contacts.GetByFolderId(folderId).Select((global::OfficeSuite.Contacts.Storage.Entities.Contact c) => c.ComponentIdentifier));
					folderIdToUidsMap.Add(folderId, hashSet);
				}
				return folderIdToUidsMap[folderId];
			}
		}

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

		public PstImportService(string fileName, global::OfficeSuite.Framework.ILogger logger, IImportPstContactFactory importPstContactFactory, IImportPstEventDatasetFactory importPstEventDatasetFactory, IImportPstMailMessageFactory importPstMailMessageFactory)
		{
			this.fileName = fileName;
			this.logger = logger;
			this.importPstContactFactory = importPstContactFactory;
			this.importPstEventDatasetFactory = importPstEventDatasetFactory;
			this.importPstMailMessageFactory = importPstMailMessageFactory;
		}

		public IPstImportFolder? GetFolders()
		{
			IPstImportFolder? result = null;
			if (OpenPstFile())
			{
				result = rootPstImportFolder;
			}
			return result;
		}

		public void Import(PstImportContext context, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
		{
			logger.LogInfo("PstImportService.Import: executing...");
			try
			{
				if (OpenPstFile())
				{
					ImportInternal(context, progressReportObserver, cancellationToken);
					RunSynchronizationIfNeeded(context);
				}
			}
			finally
			{
				ClosePstFile();
			}
			logger.LogInfo("PstImportService.Import: finished");
		}

		public bool OpenPstFile()
		{
			bool flag = pstFile != null;
			if (!flag)
			{
				pstFile = new XstFile(fileName);
				pstRootFolder = pstFile.ReadFolderTree(fileName.EndsWith(".ost", StringComparison.OrdinalIgnoreCase));
				root = pstRootFolder.MailFolder ?? pstRootFolder.Root;
				rootPstImportFolder = new PstImportFolder(root);
				flag = true;
			}
			return flag;
		}

		private void ClosePstFile()
		{
			pstFile = null;
			pstRootFolder = null;
			root = null;
			rootPstImportFolder = null;
		}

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

		private ulong? GetAccountFolderIdIfPresent(PstImportFolder pstImportFolder, string sourcePath, PstImportContext context)
		{
			IFolder? accountFolder = null;
			if (CanImport(context, pstImportFolder))
			{
				accountFolder = GetOrCreateAccountFolder(context, sourcePath, pstImportFolder, false);
			}
			return accountFolder?.Id;
		}

		private uint GetFolderItemsCount(PstImportContext context, PstImportFolder importFolder, string sourcePath, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			uint num = 0u;
			if (CanImport(context, importFolder))
			{
				ulong? accountFolderIdIfPresent = GetAccountFolderIdIfPresent(importFolder, sourcePath, context);
				num = CountFolderItems(context, importFolder.Folder, accountFolderIdIfPresent, cancellationToken);
			}
			if (importFolder.HasSubfolders())
			{
				foreach (PstImportFolder subfolder in importFolder.GetSubfolders())
				{
					string sourcePath2 = BuildSourcePath(context, sourcePath, subfolder);
					num += GetFolderItemsCount(context, subfolder, sourcePath2, cancellationToken);
				}
			}
			return num;
		}

		private uint CountFolderItems(PstImportContext context, global::XstReader.Folder folder, ulong? accountFolderId, CancellationToken cancellationToken)
		{
			uint num = 0u;
			List<MapiItem> list = ReadItems(folder);
			if (list != null && list.Any())
			{
				for (int i = 0; i < list.Count; i++)
				{
					cancellationToken.ThrowIfCancellationRequested();
					MapiItem item = list[i];
					MapiItemImportType importType = GetImportType(item);
					if (importType == MapiItemImportType.Message)
					{
						if (CanImportMessage(context, item, accountFolderId))
						{
							num++;
						}
					}
					else if (importType == MapiItemImportType.Appointment)
					{
						if (CanImportAppointment(context, item, accountFolderId))
						{
							num++;
						}
					}
					else if (importType == MapiItemImportType.Contact && CanImportContact(context, item, accountFolderId))
					{
						num++;
					}
				}
			}
			return num;
		}

		private void ImportInternal(PstImportContext context, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
		{
			if (GetFolders() is PstImportFolder source)
			{
				ImportFolder(context, string.Empty, source, progressReportObserver, cancellationToken);
			}
		}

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
				List<MapiItem> list = ReadItems(source.Folder);
				if (list?.Count > 0)
				{
					for (int i = 0; i < list.Count; i++)
					{
						cancellationToken.ThrowIfCancellationRequested();
						ImportItem(context, accountFolder, list[i], progressReportObserver, cancellationToken);
					}
				}
			}
			cancellationToken.ThrowIfCancellationRequested();
			if (source.HasSubfolders())
			{
				foreach (PstImportFolder subfolder in source.GetSubfolders())
				{
					string sourcePath2 = BuildSourcePath(context, sourcePath, subfolder);
					ImportFolder(context, sourcePath2, subfolder, progressReportObserver, cancellationToken);
				}
			}
		}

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

		private bool CanImport(PstImportContext context, PstImportFolder source)
		{
			bool result = false;
			bool flag = IsImportableFolder(context, source.FolderType);
			if ((source.Import && !source.IsHidden) && flag)
			{
				result = true;
			}
			return result;
		}

		private IFolder? GetOrCreateAccountFolder(PstImportContext context, string sourcePath, PstImportFolder source, bool createFolderSubTreeIfNeeded = true)
		{
			IFolder? iFolder = null;
			FolderType folderType = source.FolderType;
			SpecialFolderType? value = DetermineSpecialFolderType(source.Folder);
			if (value.HasValue)
			{
				iFolder = GetAccountFolder(context, value.Value);
			}
			if (folderType == FolderType.Mail && string.IsNullOrEmpty(sourcePath))
			{
				iFolder = GetAccountFolder(context, SpecialFolderType.Inbox);
			}
			if (iFolder == null)
			{
				iFolder = GetAccountFolder(context, folderType, sourcePath.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries), createFolderSubTreeIfNeeded);
			}
			if (!string.IsNullOrEmpty(source.Folder.ContainerClass) || folderType == FolderType.Mail)
			{
				if (!string.IsNullOrEmpty(source.Folder.ContainerClass) && (source.Folder.ContainerClass.Equals("IPF.Configuration", StringComparison.OrdinalIgnoreCase) || source.Folder.ContainerClass.Equals("IPF.Note.OutlookHomepage", StringComparison.OrdinalIgnoreCase) || source.Folder.ContainerClass.Equals("IPF.Journal", StringComparison.OrdinalIgnoreCase)))
				{
					iFolder = null;
				}
			}
			return iFolder;
		}

		private List<MapiItem>? ReadItems(global::XstReader.Folder folder)
		{
			List<MapiItem> list = null;
			try
			{
				return pstFile.ReadItems(folder);
			}
			catch (OutOfMemoryException exception)
			{
				logger.LogError(exception);
				return list;
			}
		}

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
						if (context.ImportAllCalendarsAndContactsIntoDefaultFolder && context.CalendarAccount.ProtocolType == global::OfficeSuite.Organizer.Common.Enums.ProtocolType.CalDav)
						{
							folder = context.CalendarAccount.Folders.GetDefaultFolder();
						}
						if (CanImportAppointment(context, item, folder.Id))
						{
							global::XstReader.PstAppointment appointment = new global::XstReader.PstAppointment(item, pstFile);
							pstFile.ReadItemDetails(appointment, global::XstReader.PstAppointment.Mappers, global::XstReader.PstAppointment.GuidMappers);
							global::OfficeSuite.Calendar.Storage.Data.EventDataset eventDataset = importPstEventDatasetFactory.Create(appointment);
							context.CalendarAccount!.Events.ImportEvents(new List<global::OfficeSuite.Calendar.Storage.Data.EventDataset> { eventDataset }, folder.Id, ImportOptions.DoNotImportDuplicates, progressReportObserver, false);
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
						IFolder folder2 = accountFolder;
						if (context.ImportAllCalendarsAndContactsIntoDefaultFolder && context.ContactsAccount.ProtocolType == global::OfficeSuite.Organizer.Common.Enums.ProtocolType.CardDav)
						{
							folder2 = context.ContactsAccount.Folders.GetDefaultFolder();
						}
						if (CanImportContact(context, item, folder2.Id))
						{
							global::XstReader.PstContact contact = new global::XstReader.PstContact(item, pstFile);
							pstFile.ReadItemDetails(contact, global::XstReader.PstContact.Mappers, null);
							global::OfficeSuite.Contacts.Storage.Entities.Contact item2 = importPstContactFactory.Create(contact);
							context.ContactsAccount.Contacts.ImportContacts(new global::OfficeSuite.Contacts.Storage.Entities.Contact[1] { item2 }, folder2.Id, ImportOptions.ReplaceDuplicates, progressReportObserver, false);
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
				throw;
			}
			catch (Exception exception)
			{
				logger.LogError(exception);
			}
		}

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
					string text = message.InternetMessageId?.TrimStart('<')?.TrimEnd('>');
					if (!string.IsNullOrEmpty(text))
					{
						HashSet<string> uids = cache.GetUids(MapiItemImportType.Message, accountFolderId.Value);
						if (context.MailAccount.MailMessages.GetMessageIdsForImport(uids, new List<string> { text }, accountFolderId.Value).Contains(text))
						{
							result = true;
							uids.Add(text);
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
			cache.AddCanImportNid(MapiItemImportType.Message, item.Nid.dwValue, result);
			return result;
		}

		private void ImportMessage(MapiItem item, PstImportContext context, IFolder accountFolder, IProgressReportObserver progressReportObserver)
		{
			global::XstReader.PstMessage message = new global::XstReader.PstMessage(item, pstFile, false, true);
			pstFile.ReadItemDetails(message, global::XstReader.PstMessage.Mappers, null);
			global::OfficeSuite.Mail.Storage.Entities.MailMessageSummary item2 = importPstMailMessageFactory.Create(message);
			context.MailAccount!.MailMessages.ImportMessages(new List<global::OfficeSuite.Mail.Storage.Entities.MailMessageSummary> { item2 }, accountFolder.Id, progressReportObserver);
			context.MessagesImported = true;
		}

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
					pstFile.ReadItemDetails(appointment, new global::XstReader.PropertyGetters<global::XstReader.PstAppointment>(), global::XstReader.PstAppointment.ComponentIdGuidMappers);
					string uid = appointment.Uid;
					if (!string.IsNullOrEmpty(uid))
					{
						HashSet<string> uids = cache.GetUids(MapiItemImportType.Appointment, accountFolderId.Value);
						if (context.CalendarAccount.Events.GetComponentIdsForImport(uids, new List<string> { uid }, accountFolderId.Value, ImportOptions.DoNotImportDuplicates).Contains(uid))
						{
							result = true;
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

		private bool CanImportContact(PstImportContext context, MapiItem item, ulong? accountFolderId)
		{
			bool result = false;
			if (context.ImportContacts && context.ContactsAccount != null)
			{
				result = true;
			}
			return result;
		}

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

		private IFolder? GetAccountFolder(PstImportContext context, FolderType folderType, string[]? path, bool createFolderSubTreeIfNeeded)
		{
			IFolder result = null;
			if (folderType == FolderType.Mail)
			{
				IMailAccount mailAccount = context.MailAccount;
				if (mailAccount != null)
				{
					List<global::OfficeSuite.Mail.Storage.Entities.Folder> list = mailAccount.Folders.GetAllFolders().ToList();
					IFolder iFolder = ((context.StartMailFolderId == 0) ? list.Where((global::OfficeSuite.Mail.Storage.Entities.Folder f) => f.IsRoot).FirstOrDefault() : list.Where((global::OfficeSuite.Mail.Storage.Entities.Folder f) => f.Id == context.StartMailFolderId).FirstOrDefault());
					result = GetAccountFolderByPath(iFolder, list, path);
					if (result != null && IsReadOnlyFolder(result))
					{
						FindAndUpdatePathWithAvailableFolderName(result.Name, iFolder, list, path);
						result = null;
					}
					if (result == null && createFolderSubTreeIfNeeded)
					{
						if (CreateFolderSubTreeIfNeeded(iFolder, path, folderType, context))
						{
							context.MessagesImported = true;
						}
						list = mailAccount.Folders.GetAllFolders().ToList();
						result = GetAccountFolderByPath(iFolder, list, path);
					}
				}
			}
			else if (folderType == FolderType.Contact)
			{
				IContactsAccount contactsAccount = context.ContactsAccount;
				if (contactsAccount != null)
				{
					if (context.ImportAllCalendarsAndContactsIntoDefaultFolder && contactsAccount.ProtocolType == global::OfficeSuite.Organizer.Common.Enums.ProtocolType.CardDav)
					{
						result = contactsAccount.Folders.GetDefaultFolder();
					}
					else
					{
						List<global::OfficeSuite.Contacts.Storage.Entities.Folder> list2 = contactsAccount.Folders.GetAllFolders().ToList();
						IFolder iFolder2 = list2.Where((global::OfficeSuite.Contacts.Storage.Entities.Folder f) => f.IsRoot).FirstOrDefault();
						result = GetAccountFolderByPath(iFolder2, list2, path);
						if (result != null && IsReadOnlyFolder(result))
						{
							FindAndUpdatePathWithAvailableFolderName(result.Name, iFolder2, list2, path);
							result = null;
						}
						if (result == null && createFolderSubTreeIfNeeded)
						{
							if (CreateFolderSubTreeIfNeeded(iFolder2, path, folderType, context))
							{
								context.ContactsImported = true;
							}
							list2 = contactsAccount.Folders.GetAllFolders().ToList();
							result = GetAccountFolderByPath(iFolder2, list2, path);
						}
					}
				}
			}
			else if (folderType == FolderType.Event)
			{
				ICalendarAccount calendarAccount = context.CalendarAccount;
				if (calendarAccount != null)
				{
					if (context.ImportAllCalendarsAndContactsIntoDefaultFolder && calendarAccount.ProtocolType == global::OfficeSuite.Organizer.Common.Enums.ProtocolType.CalDav)
					{
						result = calendarAccount.Folders.GetDefaultFolder();
					}
					else
					{
						IReadOnlyList<global::OfficeSuite.Calendar.Storage.Entities.Folder> folders = calendarAccount.Folders.GetFolders();
						IFolder iFolder3 = folders.Where((global::OfficeSuite.Calendar.Storage.Entities.Folder f) => f.IsRoot).FirstOrDefault();
						result = GetAccountFolderByPath(iFolder3, folders, path);
						if (result != null && IsReadOnlyFolder(result))
						{
							FindAndUpdatePathWithAvailableFolderName(result.Name, iFolder3, folders, path);
							result = null;
						}
						if (result == null && createFolderSubTreeIfNeeded)
						{
							if (CreateFolderSubTreeIfNeeded(iFolder3, path, folderType, context))
							{
								context.EventsImported = true;
							}
							folders = calendarAccount.Folders.GetFolders();
							result = GetAccountFolderByPath(iFolder3, folders, path);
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
					global::OfficeSuite.Calendar.Storage.Entities.Folder folder2 = calendarAccount.Folders.GetFolders().Where((global::OfficeSuite.Calendar.Storage.Entities.Folder f) => f.ParentFolderId == currentFolder.Id && string.Compare(f.Name, folderName, StringComparison.InvariantCultureIgnoreCase) == 0 && !f.FolderFlags.HasFlag(FolderFlags.Hidden)).FirstOrDefault();
					if (folder2 == null)
					{
						global::OfficeSuite.Calendar.Storage.Entities.Folder folder3 = calendarAccount.Folders.CreateNewFolder(folderName, currentFolder.Id, AppealingColors.NextColor);
						folder2 = calendarAccount.Folders.GetFolder(folder3.Id);
						result = true;
					}
					currentFolder = folder2;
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
					global::OfficeSuite.Mail.Storage.Entities.Folder folder4 = mailAccount.Folders.GetAllFolders().Where((global::OfficeSuite.Mail.Storage.Entities.Folder f) => f.ParentFolderId == currentFolder.Id && string.Compare(f.Name, folderName, StringComparison.InvariantCultureIgnoreCase) == 0 && !f.FolderFlags.HasFlag(FolderFlags.Hidden)).FirstOrDefault();
					if (folder4 == null)
					{
						ulong folderId2 = mailAccount.Folders.CreateNewFolder(folderName, currentFolder.Id);
						folder4 = mailAccount.Folders.GetFolder(folderId2);
						result = true;
					}
					currentFolder = folder4;
				}
			}
			return result;
		}

		private void FindAndUpdatePathWithAvailableFolderName(string folderName, IFolder root, IReadOnlyList<IFolder> folders, string[] path)
		{
			int num = 1;
			IFolder iFolder;
			do
			{
				path[path.Length - 1] = $"{folderName} ({num})";
				iFolder = GetAccountFolderByPath(root, folders, path);
				num++;
			}
			while (iFolder != null);
		}

		private bool IsReadOnlyFolder(IFolder folder)
		{
			bool result = false;
			if (folder is global::OfficeSuite.Calendar.Storage.Entities.Folder folder2)
			{
				result = !folder2.CanCreateEvents();
			}
			else if (folder is global::OfficeSuite.Mail.Storage.Entities.Folder folder3)
			{
				result = folder3.FolderAttributes.HasFlag(MailFolderAttributes.NoSelect) || folder3.FolderAttributes.HasFlag(MailFolderAttributes.NonExistent);
			}
			else if (folder is global::OfficeSuite.Contacts.Storage.Entities.Folder folder4)
			{
				result = folder4.IsReadOnly;
			}
			return result;
		}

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

		private Task RunMailSynchronizationAsync(IMailAccount mailAccount, ExecutionPriority executionPriority, CancellationToken cancellationToken)
		{
			List<Task> list = new List<Task>();
			Task item = mailAccount.ExecuteCommandsQueueAsync(executionPriority, cancellationToken);
			list.Add(item);
			list.Add(mailAccount.SyncDirtyFoldersClientToServerAsync(executionPriority, cancellationToken));
			return Task.WhenAll(list);
		}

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
					IFolder iFolder = folders.Where((IFolder f) => f.ParentFolderId == parentFolder.Id && string.Compare(f.Name, currentFolderName, StringComparison.InvariantCultureIgnoreCase) == 0 && !f.FolderFlags.HasFlag(FolderFlags.Hidden)).FirstOrDefault();
					if (iFolder == null)
					{
						break;
					}
					if (i == path.Length - 1)
					{
						result = iFolder;
					}
					else
					{
						parentFolder = iFolder;
					}
				}
			}
			return result;
		}
	}
}
