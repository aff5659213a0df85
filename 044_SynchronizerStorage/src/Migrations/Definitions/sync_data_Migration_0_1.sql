-- Sync database, version 0 to 1: the tables that Synchronizer.Storage.Data maps.
CREATE TABLE synced_node (
    CloudNodeKey TEXT NOT NULL PRIMARY KEY,
    CloudParentNodeKey TEXT NULL,
    CloudHeadRevision TEXT NULL,
    CloudWriteOperationTimestamp INTEGER NULL,
    LocalName TEXT NOT NULL,
    CloudName TEXT NOT NULL,
    IsDirectory INTEGER NOT NULL,
    Size INTEGER NOT NULL,
    ContentType TEXT NULL,
    LocalIndexNode INTEGER NOT NULL,
    LocalVolume INTEGER NOT NULL,
    LocalChecksum TEXT NULL,
    LocalModified DATETIME NOT NULL,
    LocalCreated DATETIME NOT NULL
);
CREATE INDEX synced_node_parent ON synced_node (CloudParentNodeKey);
CREATE INDEX synced_node_index_node ON synced_node (LocalIndexNode);

CREATE TABLE upload_session (
    NodeKey TEXT NOT NULL PRIMARY KEY,
    SessionId TEXT NOT NULL,
    LastUpload DATETIME NOT NULL
);

CREATE TABLE recent_file (
    CloudFileKey TEXT NOT NULL PRIMARY KEY,
    Occurred DATETIME NOT NULL,
    IsDirectory INTEGER NOT NULL,
    Status INTEGER NOT NULL,
    RelativePath TEXT NULL,
    Size INTEGER NOT NULL,
    IsShared INTEGER NOT NULL,
    SharedLink TEXT NULL
);

CREATE TABLE write_operations_count (
    Id INTEGER NOT NULL PRIMARY KEY,
    WriteOperationsCount INTEGER NOT NULL
);

CREATE TABLE cloud_storage (
    Id INTEGER NOT NULL PRIMARY KEY,
    maximum INTEGER NOT NULL,
    size INTEGER NOT NULL
);

CREATE TABLE pending_local_node (
    LocalRelativePath TEXT NOT NULL PRIMARY KEY,
    LocalIndexNode INTEGER NULL,
    Reason INTEGER NOT NULL,
    OnlyReadAccessRequired INTEGER NOT NULL,
    SyncedCloudKey TEXT NULL,
    IsErrorResolved INTEGER NOT NULL,
    Name TEXT NULL
);

CREATE TABLE pending_cloud_node (
    CloudNodeKey TEXT NOT NULL PRIMARY KEY,
    Reason INTEGER NOT NULL,
    NotAccessibleLocalRelativePath TEXT NULL,
    Size INTEGER NULL,
    IsErrorResolved INTEGER NOT NULL,
    Name TEXT NULL
);

CREATE TABLE account_info (
    Id INTEGER NOT NULL PRIMARY KEY,
    Account TEXT NULL,
    Path TEXT NULL,
    IndexNode INTEGER NOT NULL
);
