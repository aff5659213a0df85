-- The settings of one account.
CREATE TABLE [AccountSetting] ([Id] INTEGER PRIMARY KEY, [Key] TEXT NOT NULL UNIQUE, [Value] TEXT);
