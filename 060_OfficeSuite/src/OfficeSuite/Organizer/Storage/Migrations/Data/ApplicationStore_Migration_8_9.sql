-- Addresses that the user has chosen to ignore.
CREATE TABLE [IgnoredEmailAddress] ([Id] INTEGER PRIMARY KEY, [DisplayName] TEXT, [Email] TEXT NOT NULL);
