-- Push registration database, version 0 to 1.
CREATE TABLE registration (
    AppId TEXT NOT NULL PRIMARY KEY,
    AndroidId INTEGER NOT NULL,
    SecurityToken INTEGER NOT NULL,
    AuthenticationSecret TEXT NULL,
    PrivateKey TEXT NULL,
    LastValidatedUtc DATETIME NOT NULL,
    AuthorizedEntity TEXT NULL
);
