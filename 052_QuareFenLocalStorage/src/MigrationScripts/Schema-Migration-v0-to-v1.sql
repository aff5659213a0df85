-- Version 1 of the local storage schema: categories, and the keys with their values.
-- Every insert or change of a value takes the next VersionId of the table, so a reader
-- finds what changed since it last looked with "VersionId > last seen".
CREATE TABLE IF NOT EXISTS [Category] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Name] TEXT NOT NULL UNIQUE
);

CREATE TABLE IF NOT EXISTS [KeyValueStore] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CategoryId] INTEGER NOT NULL REFERENCES [Category] ([Id]),
    [Name] TEXT NOT NULL,
    [Value],
    [VersionId] INTEGER NOT NULL DEFAULT 0,
    [IsDeleted] INTEGER NOT NULL DEFAULT 0,
    UNIQUE ([Name], [CategoryId])
);

CREATE INDEX IF NOT EXISTS [IX_KeyValueStore_VersionId] ON [KeyValueStore] ([VersionId]);

CREATE TRIGGER IF NOT EXISTS [KeyValueStore_Inserted] AFTER INSERT ON [KeyValueStore]
BEGIN
    UPDATE [KeyValueStore] SET [VersionId] = (SELECT MAX([VersionId]) + 1 FROM [KeyValueStore]) WHERE [Id] = NEW.[Id];
END;

CREATE TRIGGER IF NOT EXISTS [KeyValueStore_Updated] AFTER UPDATE OF [Value], [IsDeleted] ON [KeyValueStore]
BEGIN
    UPDATE [KeyValueStore] SET [VersionId] = (SELECT MAX([VersionId]) + 1 FROM [KeyValueStore]) WHERE [Id] = NEW.[Id];
END;

PRAGMA user_version = 1;
