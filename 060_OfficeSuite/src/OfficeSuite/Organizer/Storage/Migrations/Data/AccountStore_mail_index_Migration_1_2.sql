-- The search index of one mail account: one full-text table a searched field, matched by the query language.
CREATE VIRTUAL TABLE [MailMessageSubjectIndex] USING fts5([SummaryId] UNINDEXED, [Content]);
CREATE VIRTUAL TABLE [MailMessageSenderIndex] USING fts5([SummaryId] UNINDEXED, [Content]);
CREATE VIRTUAL TABLE [MailMessageToIndex] USING fts5([SummaryId] UNINDEXED, [Content]);
CREATE VIRTUAL TABLE [MailMessageCcIndex] USING fts5([SummaryId] UNINDEXED, [Content]);
CREATE VIRTUAL TABLE [MailMessageBccIndex] USING fts5([SummaryId] UNINDEXED, [Content]);
CREATE VIRTUAL TABLE [MailMessagePartFileNameIndex] USING fts5([SummaryId] UNINDEXED, [PartId] UNINDEXED, [Content]);
CREATE VIRTUAL TABLE [MailMessagePartContentIndex] USING fts5([SummaryId] UNINDEXED, [PartId] UNINDEXED, [Content]);
