-- The contacts store of one account: folders, contacts with their details, groups and their members,
-- the operation queue and the user principals, as the repositories of the contacts account context map them.
-- Details and group members go with the row that owns them.
CREATE TABLE [UserPrincipal] ([Id] INTEGER PRIMARY KEY, [Principal] TEXT, [PrincipalRoot] TEXT, [IsCurrentPrincipal] INTEGER NOT NULL);
CREATE TABLE [Folder] ([Id] INTEGER PRIMARY KEY, [UserPrincipalId] INTEGER, [SyncStatus] INTEGER NOT NULL, [ParentFolderId] INTEGER,
    [IsReadOnly] INTEGER NOT NULL, [IsChecked] INTEGER, [IsExpanded] INTEGER NOT NULL, [Local] INTEGER NOT NULL, [RemoteId] TEXT,
    [RemoteVersionId] TEXT, [CardVersion] TEXT, [Name] TEXT, [ResourceTypes] INTEGER NOT NULL, [FolderFlags] INTEGER NOT NULL,
    [ResourceClass] TEXT, [SupportedReportSet] TEXT, [UserPrivileges] INTEGER NOT NULL, [SubfoldersCount] INTEGER NOT NULL);
CREATE TABLE [Contact] ([Id] INTEGER PRIMARY KEY, [FolderId] INTEGER NOT NULL, [RemoteId] TEXT, [ComponentIdentifier] TEXT,
    [RemoteVersionId] TEXT, [SyncFlag] INTEGER NOT NULL, [LocalVersion] INTEGER NOT NULL, [Type] INTEGER NOT NULL,
    [Class] INTEGER NOT NULL, [Prefix] TEXT, [FirstName] TEXT, [MiddleName] TEXT, [LastName] TEXT, [Suffix] TEXT, [DisplayName] TEXT,
    [NickName] TEXT, [Birthday] DATETIME, [Gender] INTEGER NOT NULL, [FileAs] TEXT, [Comment] TEXT, [Description] TEXT,
    [Organization] TEXT, [Title] TEXT, [Anniversary] DATETIME, [Department] TEXT, [TimeZone] TEXT, [FbUrl] TEXT, [Categories] TEXT);
CREATE INDEX [Contact_FolderId] ON [Contact] ([FolderId]);
CREATE TABLE [ContactEmail] ([Id] INTEGER PRIMARY KEY, [ContactId] INTEGER NOT NULL REFERENCES [Contact] ([Id]) ON DELETE CASCADE,
    [Email] TEXT, [Purpose] INTEGER, [Preference] INTEGER);
CREATE TABLE [ContactAddress] ([Id] INTEGER PRIMARY KEY, [ContactId] INTEGER NOT NULL REFERENCES [Contact] ([Id]) ON DELETE CASCADE,
    [MailingName] TEXT, [Street] TEXT, [City] TEXT, [County] TEXT, [Country] TEXT, [Zip] TEXT, [Purpose] INTEGER,
    [ExtendedAddress] TEXT, [GEO] TEXT, [Preference] INTEGER);
CREATE TABLE [ContactTelephone] ([Id] INTEGER PRIMARY KEY, [ContactId] INTEGER NOT NULL REFERENCES [Contact] ([Id]) ON DELETE CASCADE,
    [Telephone] TEXT, [Purpose] INTEGER, [Preference] INTEGER);
CREATE TABLE [ContactUrl] ([Id] INTEGER PRIMARY KEY, [ContactId] INTEGER NOT NULL REFERENCES [Contact] ([Id]) ON DELETE CASCADE,
    [Url] TEXT, [Purpose] INTEGER);
CREATE TABLE [ContactCustomExtension] ([Id] INTEGER PRIMARY KEY,
    [ContactId] INTEGER NOT NULL REFERENCES [Contact] ([Id]) ON DELETE CASCADE, [CustomExtension] TEXT);
CREATE TABLE [ContactInstantMessenger] ([Id] INTEGER PRIMARY KEY,
    [ContactId] INTEGER NOT NULL REFERENCES [Contact] ([Id]) ON DELETE CASCADE, [DisplayName] TEXT, [Uin] TEXT, [Purpose] INTEGER);
CREATE TABLE [ContactCard] ([Id] INTEGER PRIMARY KEY, [ContactId] INTEGER NOT NULL REFERENCES [Contact] ([Id]) ON DELETE CASCADE,
    [Content] TEXT, [Version] TEXT);
CREATE TABLE [ContactImage] ([Id] INTEGER PRIMARY KEY, [ContactId] INTEGER NOT NULL REFERENCES [Contact] ([Id]) ON DELETE CASCADE,
    [Content] TEXT, [Extension] TEXT, [IsEmbedded] INTEGER NOT NULL);
CREATE INDEX [ContactEmail_ContactId] ON [ContactEmail] ([ContactId]);
CREATE INDEX [ContactAddress_ContactId] ON [ContactAddress] ([ContactId]);
CREATE INDEX [ContactTelephone_ContactId] ON [ContactTelephone] ([ContactId]);
CREATE INDEX [ContactUrl_ContactId] ON [ContactUrl] ([ContactId]);
CREATE INDEX [ContactCustomExtension_ContactId] ON [ContactCustomExtension] ([ContactId]);
CREATE INDEX [ContactInstantMessenger_ContactId] ON [ContactInstantMessenger] ([ContactId]);
CREATE INDEX [ContactCard_ContactId] ON [ContactCard] ([ContactId]);
CREATE INDEX [ContactImage_ContactId] ON [ContactImage] ([ContactId]);
CREATE TABLE [Group] ([Id] INTEGER PRIMARY KEY, [FolderId] INTEGER NOT NULL, [Name] TEXT, [Notes] TEXT);
CREATE TABLE [GroupContact] ([Id] INTEGER PRIMARY KEY, [GroupId] INTEGER NOT NULL REFERENCES [Group] ([Id]) ON DELETE CASCADE,
    [ContactId] INTEGER REFERENCES [Contact] ([Id]) ON DELETE CASCADE, [ContactAccountId] INTEGER, [ContactEmail] TEXT,
    [ContactDisplayName] TEXT, [ContactOrganization] TEXT, [ContactTitle] TEXT);
CREATE INDEX [GroupContact_GroupId] ON [GroupContact] ([GroupId]);
CREATE TABLE [OperationQueue] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [EntityId] INTEGER NOT NULL, [ItemType] INTEGER NOT NULL, [Key] TEXT,
    [Value] TEXT);
-- The INDEX operations that the account's indexer (076's ContactsIndexer) reads: each row names what changed, for the
-- contact (ItemType 0; a detail's change too) or group (ItemType 1) whose id it holds.
CREATE TRIGGER [Contact_Index_Insert] AFTER INSERT ON [Contact] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[Id], 0, 'INDEX', 'Insert'); END;
CREATE TRIGGER [Contact_Index_Delete] AFTER DELETE ON [Contact] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (OLD.[Id], 0, 'INDEX', 'Delete'); END;
CREATE TRIGGER [Contact_Index_FirstName] AFTER UPDATE OF [FirstName] ON [Contact] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[Id], 0, 'INDEX', 'ContactFirstName'); END;
CREATE TRIGGER [Contact_Index_LastName] AFTER UPDATE OF [LastName] ON [Contact] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[Id], 0, 'INDEX', 'ContactLastName'); END;
CREATE TRIGGER [Contact_Index_DisplayName] AFTER UPDATE OF [DisplayName] ON [Contact] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[Id], 0, 'INDEX', 'ContactFullName'); END;
CREATE TRIGGER [Contact_Index_Organization] AFTER UPDATE OF [Organization] ON [Contact] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[Id], 0, 'INDEX', 'ContactCompany'); END;
CREATE TRIGGER [Contact_Index_Department] AFTER UPDATE OF [Department] ON [Contact] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[Id], 0, 'INDEX', 'ContactDepartment'); END;
CREATE TRIGGER [Contact_Index_Title] AFTER UPDATE OF [Title] ON [Contact] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[Id], 0, 'INDEX', 'ContactJobTitle'); END;
CREATE TRIGGER [Contact_Index_Prefix] AFTER UPDATE OF [Prefix] ON [Contact] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[Id], 0, 'INDEX', 'ContactPersonalTitle'); END;
CREATE TRIGGER [Contact_Index_NickName] AFTER UPDATE OF [NickName] ON [Contact] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[Id], 0, 'INDEX', 'ContactNickName'); END;
CREATE TRIGGER [ContactEmail_Index_Insert] AFTER INSERT ON [ContactEmail] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[ContactId], 0, 'INDEX', 'InsertContactEmail'); END;
CREATE TRIGGER [ContactEmail_Index_Delete] AFTER DELETE ON [ContactEmail] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (OLD.[ContactId], 0, 'INDEX', 'DeleteContactEmail'); END;
CREATE TRIGGER [ContactEmail_Index_Update] AFTER UPDATE OF [Email] ON [ContactEmail] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[ContactId], 0, 'INDEX', 'ContactEmail'); END;
CREATE TRIGGER [ContactInstantMessenger_Index_Insert] AFTER INSERT ON [ContactInstantMessenger] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[ContactId], 0, 'INDEX', 'InsertContactInstantMessenger'); END;
CREATE TRIGGER [ContactInstantMessenger_Index_Delete] AFTER DELETE ON [ContactInstantMessenger] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (OLD.[ContactId], 0, 'INDEX', 'DeleteContactInstantMessenger'); END;
CREATE TRIGGER [ContactInstantMessenger_Index_Update] AFTER UPDATE OF [Uin]
    ON [ContactInstantMessenger] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[ContactId], 0, 'INDEX', 'ContactInstantMessenger'); END;
CREATE TRIGGER [ContactAddress_Index_Insert] AFTER INSERT ON [ContactAddress] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[ContactId], 0, 'INDEX', 'InsertContactAddress'); END;
CREATE TRIGGER [ContactAddress_Index_Delete] AFTER DELETE ON [ContactAddress] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (OLD.[ContactId], 0, 'INDEX', 'DeleteContactAddress'); END;
CREATE TRIGGER [ContactAddress_Index_Update] AFTER UPDATE OF [MailingName], [Street], [City], [County], [Country], [Zip],
    [Purpose], [ExtendedAddress], [GEO] ON [ContactAddress] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[ContactId], 0, 'INDEX', 'ContactAddress'); END;
CREATE TRIGGER [ContactTelephone_Index_Insert] AFTER INSERT ON [ContactTelephone] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[ContactId], 0, 'INDEX', 'InsertContactPhone'); END;
CREATE TRIGGER [ContactTelephone_Index_Delete] AFTER DELETE ON [ContactTelephone] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (OLD.[ContactId], 0, 'INDEX', 'DeleteContactPhone'); END;
CREATE TRIGGER [ContactTelephone_Index_Update] AFTER UPDATE OF [Telephone], [Purpose], [Preference]
    ON [ContactTelephone] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[ContactId], 0, 'INDEX', 'ContactPhone'); END;
CREATE TRIGGER [ContactUrl_Index_Insert] AFTER INSERT ON [ContactUrl] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[ContactId], 0, 'INDEX', 'InsertContactWebPage'); END;
CREATE TRIGGER [ContactUrl_Index_Delete] AFTER DELETE ON [ContactUrl] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (OLD.[ContactId], 0, 'INDEX', 'DeleteContactWebPage'); END;
CREATE TRIGGER [ContactUrl_Index_Update] AFTER UPDATE OF [Url] ON [ContactUrl] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[ContactId], 0, 'INDEX', 'ContactWebPage'); END;
CREATE TRIGGER [Group_Index_Insert] AFTER INSERT ON [Group] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[Id], 1, 'INDEX', 'Insert'); END;
CREATE TRIGGER [Group_Index_Delete] AFTER DELETE ON [Group] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (OLD.[Id], 1, 'INDEX', 'Delete'); END;
CREATE TRIGGER [Group_Index_Name] AFTER UPDATE OF [Name] ON [Group] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [ItemType], [Key], [Value]) VALUES (NEW.[Id], 1, 'INDEX', 'GroupName'); END;
