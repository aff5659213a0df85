-- The content of the message parts of one account (encoded headers and bodies) and the translations of message contents.
-- The content column comes last: the zero blob of a new row is written in that place.
CREATE TABLE [MailMessagePartHeader] ([Id] INTEGER PRIMARY KEY, [PartId] INTEGER NOT NULL, [Content] BLOB);
CREATE INDEX [MailMessagePartHeader_PartId] ON [MailMessagePartHeader] ([PartId]);
CREATE TABLE [MailMessagePartBody] ([Id] INTEGER PRIMARY KEY, [PartId] INTEGER NOT NULL, [Content] BLOB);
CREATE INDEX [MailMessagePartBody_PartId] ON [MailMessagePartBody] ([PartId]);
CREATE TABLE [MailMessageContentTranslation] ([Id] INTEGER PRIMARY KEY, [SummaryId] INTEGER NOT NULL, [Language] TEXT, [IsActive] INTEGER NOT NULL DEFAULT 0, [Subject] TEXT, [Content] BLOB);
