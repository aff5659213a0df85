-- Sync database, version 1 to 2: the cloud folder tree and the selective sync choices.
CREATE TABLE cloud_directory (
    Key TEXT NOT NULL PRIMARY KEY,
    ParentKey TEXT NULL,
    Name TEXT NULL,
    Size INTEGER NULL,
    WriteOperationTimestamp INTEGER NULL
);

CREATE TABLE selective_sync_directory (
    Key TEXT NOT NULL PRIMARY KEY,
    IsSelected INTEGER NOT NULL
);
