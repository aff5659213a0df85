-- Cache database, version 0 to 1.
CREATE TABLE cache (
    Key TEXT NOT NULL PRIMARY KEY,
    Value TEXT NULL
);
