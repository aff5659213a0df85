-- Sync database, version 2 to 3: the access that a pending local item waits for (PendingLocalAccess, None = 4).
ALTER TABLE pending_local_node ADD COLUMN AccessRequired INTEGER NOT NULL DEFAULT 4;
