-- Signatures (GlobalSettings.ManageSignaturesInitialMigration is 7); Type holds SignatureFlags.
CREATE TABLE [Signature] ([Id] INTEGER PRIMARY KEY, [Name] TEXT, [Type] INTEGER NOT NULL, [Content] TEXT);
