-- Settings database, version 0 to 1.
CREATE TABLE settings (
    Key TEXT NOT NULL PRIMARY KEY,
    Value TEXT NULL
);
