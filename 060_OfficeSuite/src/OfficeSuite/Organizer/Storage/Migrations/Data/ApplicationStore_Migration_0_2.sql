-- The application store: settings of the whole application and the accounts.
CREATE TABLE [ApplicationSetting] ([Id] INTEGER PRIMARY KEY, [Key] TEXT NOT NULL UNIQUE, [Value] TEXT);
CREATE TABLE [Account] ([Id] INTEGER PRIMARY KEY, [Guid] TEXT);
