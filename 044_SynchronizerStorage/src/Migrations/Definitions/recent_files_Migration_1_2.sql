-- Recent files database, the step to version 5: a file's category and whether it is shared.
ALTER TABLE cloud_recent_file ADD COLUMN Category TEXT NULL;
ALTER TABLE cloud_recent_file ADD COLUMN IsShared INTEGER NOT NULL DEFAULT 0;
