-- Recent files database, version 0 to 1.
CREATE TABLE cloud_recent_file (
    Key TEXT NOT NULL PRIMARY KEY,
    Account TEXT NULL,
    Name TEXT NULL,
    Date DATETIME NOT NULL,
    Status INTEGER NOT NULL,
    ParentDirName TEXT NULL,
    PubliclyShared INTEGER NOT NULL,
    SharedLink TEXT NULL,
    OwnerName TEXT NULL
);
