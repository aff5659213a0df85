/*
 * Builds, prepares and caches parameterized SQLite commands that copy mail rows with INSERT …
 * SELECT from a source schema into a target schema. The copied rows are message summaries, their
 * addresses, parts, part headers and part bodies. Subclasses only pick the two schema names. The
 * connection and transaction are fixed at construction and shared by every command. Each getter
 * creates and prepares its command on the first call and later only rebinds parameter values, so a
 * returned command is reused and must be executed before the same getter is called again. Dispose
 * releases all cached commands.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Interfaces;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage
{
    public abstract class BaseCopyCommandPreparer : IDisposable
    {
        #region Command Names

        /// <summary>
        /// Each name is the field's own name via nameof, e.g. "CopyMailMessagePart", and serves as
        /// the key into both commandTexts and the commands cache.
        /// </summary>
        private static readonly string CopyMailMessageSummary = nameof(CopyMailMessageSummary);
        private static readonly string CopyMailMessageSummaryWithUniqueId = nameof(CopyMailMessageSummaryWithUniqueId);
        private static readonly string CopyMailMessageSummaryAddress = nameof(CopyMailMessageSummaryAddress);
        private static readonly string CopyMailMessagePart = nameof(CopyMailMessagePart);
        private static readonly string CopyMailMessagePartBody = nameof(CopyMailMessagePartBody);
        private static readonly string CopyMailMessagePartHeader = nameof(CopyMailMessagePartHeader);

        #endregion

        /// <summary>
        /// SQL text per command name, built once in the constructor with the schema prefixes
        /// already baked in; the getters and the validity check both read from it.
        /// </summary>
        private readonly Dictionary<string, string> commandTexts;
        /// <summary>
        /// Connection and transaction that every cached command is bound to; nothing in this class
        /// changes them after construction.
        /// </summary>
        private readonly SQLiteConnection conn;
        private readonly SQLiteTransaction tr;

        /// <summary>
        /// Either empty or a schema name followed by a dot, ready to prepend to a table name.
        /// </summary>
        public string SourceSchema { get; }
        public string TargetSchema { get; }
        
        /// <summary>
        /// Lazily filled cache of prepared commands keyed by command name; at most one command per
        /// name exists until Dispose clears it.
        /// </summary>
        private readonly Dictionary<string, SQLiteCommand> 
            commands = new Dictionary<string, SQLiteCommand>();

        public BaseCopyCommandPreparer(SQLiteConnection conn, SQLiteTransaction tr,  
            string sourceSchema, string targetSchema)
        {
            this.conn = conn;
            this.tr = tr;
            // A non-empty name gets a trailing dot, so "mail_temp" becomes "mail_temp." and gives
            // "mail_temp.MailMessagePart"; null or empty yields no prefix, so the table name is
            // used unqualified.
            this.SourceSchema = !string.IsNullOrEmpty(sourceSchema) ? sourceSchema + "." : string.Empty;
            this.TargetSchema = !string.IsNullOrEmpty(targetSchema) ? targetSchema + "." : string.Empty;

            // The summary, part, header and body inserts end with SELECT last_insert_rowid(), so
            // the same command returns the id of the row just inserted; the address insert returns
            // nothing. The plain summary copy sets RemoteFolderId and UniqueId to 0 and records
            // the source id in CopyOf. The WithUniqueId variant takes RemoteFolderId and UniqueId
            // from parameters and leaves CopyOf NULL. Summaries, addresses and parts are selected
            // by Id, headers and bodies by PartId, and an INSERT … SELECT that matches no source
            // row inserts nothing.
            this.commandTexts = new Dictionary<string, string>
            {
                { CopyMailMessageSummary, $@"
INSERT INTO {TargetSchema}MailMessageSummary ('FolderId', 'RemoteFolderId', 'Subject', 'SenderCache', 'ToCache'
, 'Append', 'CopyOf', 'UtcDate', 'UtcDeliveryDate', 'IsReply', 'InReplyTo', 'Importance'
, 'Size', 'UniqueId', 'MessageId', 'Pop3Uid', 'OriginalFlags'
, 'ModifiedFlagsBits', 'ContentPreview', 'ClientFlags')
SELECT @destinationFolderId, 0, Subject, SenderCache, ToCache, Append, @originalId
, UtcDate, UtcDeliveryDate, IsReply, InReplyTo, Importance, Size, 0, MessageId
, Pop3Uid, OriginalFlags, ModifiedFlagsBits, ContentPreview, ClientFlags
FROM {SourceSchema}MailMessageSummary WHERE Id = @originalId;

SELECT last_insert_rowid();
"
                }, // Returns last insert id
                { CopyMailMessageSummaryWithUniqueId, $@"
INSERT INTO {TargetSchema}MailMessageSummary ('FolderId', 'RemoteFolderId', 'Subject', 'SenderCache', 'ToCache'
, 'Append', 'CopyOf', 'UtcDate', 'UtcDeliveryDate', 'IsReply', 'InReplyTo', 'Importance'
, 'Size', 'UniqueId', 'MessageId', 'Pop3Uid', 'OriginalFlags'
, 'ModifiedFlagsBits', 'ContentPreview', 'ClientFlags')
SELECT @destinationFolderId, @remoteFolderId, Subject, SenderCache, ToCache, Append, NULL
, UtcDate, UtcDeliveryDate, IsReply, InReplyTo, Importance, Size, @uniqueId, MessageId
, Pop3Uid, OriginalFlags, ModifiedFlagsBits, ContentPreview, ClientFlags
FROM {SourceSchema}MailMessageSummary WHERE Id = @originalId;

SELECT last_insert_rowid();
"
                }, // Returns last insert id
                { CopyMailMessageSummaryAddress, $@"
INSERT INTO {TargetSchema}MailMessageSummaryAddress ('Type', 'Address', 'Name', 'SummaryId')
SELECT Type, Address, Name, @newSummaryId
FROM {SourceSchema}MailMessageSummaryAddress WHERE Id = @originalId;
"
                },
                { CopyMailMessagePart, $@"
INSERT INTO {TargetSchema}MailMessagePart ('PartName', 'Types', 'ContentDisposition', 'FileName'
, 'ContentMd5', 'ContentTransferEncoding', 'ContentCharset', 'ContentMediaType'
, 'ContentMediaSubType', 'ContentLength', 'ContentLocation', 'ContentId', 'SummaryId')
SELECT PartName, Types, ContentDisposition, FileName, ContentMd5
, ContentTransferEncoding, ContentCharset, ContentMediaType, ContentMediaSubType, ContentLength
, ContentLocation, ContentId, @newSummaryId
FROM {SourceSchema}MailMessagePart WHERE Id = @originalId;

SELECT last_insert_rowid();
"
                }, // Returns last insert id
                { CopyMailMessagePartHeader, $@"
INSERT INTO {TargetSchema}MailMessagePartHeader ('Content', 'PartId')
SELECT Content, @newHeaderId
FROM {SourceSchema}MailMessagePartHeader WHERE PartId = @originalId;

SELECT last_insert_rowid();
"
                }, // Returns last insert id
                { CopyMailMessagePartBody, $@"
INSERT INTO {TargetSchema}MailMessagePartBody ('Content', 'PartId')
SELECT Content, @newBodyId
FROM {SourceSchema}MailMessagePartBody WHERE PartId = @originalId;

SELECT last_insert_rowid();
"
                }, // Returns last insert id
            };
        }        

        public SQLiteCommand GetCopyMailMessageSummaryPreparedCommand(int originalId, int destinationFolderId)
        {
            SQLiteCommand command = null;
            string commandKey = CopyMailMessageSummary;
            // Cache miss: the command is created with its parameters, prepared once and stored
            // under its key, so the else branch can later find those parameters by name.
            if (!commands.TryGetValue(commandKey, out command))
            {
                command = new SQLiteCommand(commandTexts[commandKey], conn, tr);
                command.Parameters.AddWithValue("@originalId", originalId);
                command.Parameters.AddWithValue("@destinationFolderId", destinationFolderId);
                command.Prepare();
                commands.Add(commandKey, command);
            }
            else
            {
                // Cache hit: only the values change while the text and prepared state are kept, so
                // any earlier holder of this command now sees the new values.
                command.Parameters["@originalId"].Value = originalId;
                command.Parameters["@destinationFolderId"].Value = destinationFolderId;
            }
            return command;
        }

        /// <summary>
        /// Same caching pattern for the variant that assigns the copy a remote folder and a unique
        /// id; uniqueId is bound as a long while the other ids are ints.
        /// </summary>
        public SQLiteCommand GetCopyMailMessageSummaryWithUniqueIdPreparedCommand(int originalId, int destinationFolderId, int remoteFolderId, long uniqueId)
        {
            SQLiteCommand command = null;
            string commandKey = CopyMailMessageSummaryWithUniqueId;
            if (!commands.TryGetValue(commandKey, out command))
            {
                command = new SQLiteCommand(commandTexts[commandKey], conn, tr);
                command.Parameters.AddWithValue("@originalId", originalId);
                command.Parameters.AddWithValue("@destinationFolderId", destinationFolderId);
                command.Parameters.AddWithValue("@remoteFolderId", remoteFolderId);
                command.Parameters.AddWithValue("@uniqueId", uniqueId);
                command.Prepare();
                commands.Add(commandKey, command);
            }
            else
            {
                command.Parameters["@originalId"].Value = originalId;
                command.Parameters["@destinationFolderId"].Value = destinationFolderId;
                command.Parameters["@remoteFolderId"].Value = remoteFolderId;
                command.Parameters["@uniqueId"].Value = uniqueId;
            }
            return command;
        }

        /// <summary>
        /// Copies one address row, chosen by its own Id, onto the summary given by newSummaryId;
        /// this command returns no row id.
        /// </summary>
        public SQLiteCommand GetCopyMailMessageSummaryAddressPreparedCommand(int originalId, int newSummaryId)
        {
            SQLiteCommand command = null;
            string commandKey = CopyMailMessageSummaryAddress;
            if (!commands.TryGetValue(commandKey, out command))
            {
                command = new SQLiteCommand(commandTexts[commandKey], conn, tr);
                command.Parameters.AddWithValue("@originalId", originalId);
                command.Parameters.AddWithValue("@newSummaryId", newSummaryId);
                command.Prepare();
                commands.Add(commandKey, command);
            }
            else
            {
                command.Parameters["@originalId"].Value = originalId;
                command.Parameters["@newSummaryId"].Value = newSummaryId;
            }
            return command;
        }

        /// <summary>
        /// Copies one part row by Id and attaches it to newSummaryId; the trailing SELECT yields
        /// the new part's row id.
        /// </summary>
        public SQLiteCommand GetCopyMailMessagePartPreparedCommand(int originalId, int newSummaryId)
        {
            SQLiteCommand command = null;
            string commandKey = CopyMailMessagePart;
            if (!commands.TryGetValue(commandKey, out command))
            {
                command = new SQLiteCommand(commandTexts[commandKey], conn, tr);
                command.Parameters.AddWithValue("@originalId", originalId);
                command.Parameters.AddWithValue("@newSummaryId", newSummaryId);
                command.Prepare();
                commands.Add(commandKey, command);
            }
            else
            {
                command.Parameters["@originalId"].Value = originalId;
                command.Parameters["@newSummaryId"].Value = newSummaryId;
            }
            return command;
        }

        /// <summary>
        /// Copies header rows whose PartId equals originalId, writing newHeaderId into PartId of
        /// the inserted rows.
        /// </summary>
        public SQLiteCommand GetCopyMailMessagePartHeaderPreparedCommand(int originalId, int newHeaderId)
        {
            SQLiteCommand command = null;
            string commandKey = CopyMailMessagePartHeader;
            if (!commands.TryGetValue(commandKey, out command))
            {
                command = new SQLiteCommand(commandTexts[commandKey], conn, tr);
                command.Parameters.AddWithValue("@originalId", originalId);
                command.Parameters.AddWithValue("@newHeaderId", newHeaderId);
                command.Prepare();
                commands.Add(commandKey, command);
            }
            else
            {
                command.Parameters["@originalId"].Value = originalId;
                command.Parameters["@newHeaderId"].Value = newHeaderId;
            }
            return command;
        }
        
        /// <summary>
        /// Copies body rows whose PartId equals originalId, writing newBodyId into PartId of the
        /// inserted rows.
        /// </summary>
        public SQLiteCommand GetCopyMailMessagePartBodyPreparedCommand(int originalId, int newBodyId)
        {
            SQLiteCommand command = null;
            string commandKey = CopyMailMessagePartBody;
            if (!commands.TryGetValue(commandKey, out command))
            {
                command = new SQLiteCommand(commandTexts[commandKey], conn, tr);
                command.Parameters.AddWithValue("@originalId", originalId);
                command.Parameters.AddWithValue("@newBodyId", newBodyId);
                command.Prepare();
                commands.Add(commandKey, command);
            }
            else
            {
                command.Parameters["@originalId"].Value = originalId;
                command.Parameters["@newBodyId"].Value = newBodyId;
            }
            return command;
        }

        /// <summary>
        /// Disposes every cached command and empties the cache. The connection and transaction are
        /// not disposed here, and a getter called afterwards builds and prepares a fresh command.
        /// </summary>
        public void Dispose()
        {
            foreach (var command in commands.Values)
            {
                command?.Dispose();
            }
            commands.Clear();
        }

        /// <summary>
        /// Checks each listed copy command against its entity type, naming the properties the check
        /// should ignore, such as IsNew and the summary's CombinedFlags, LocalDate or
        /// HasAttachments.
        /// </summary>
        private void CheckCopyCommandsValidity()
        {
            CheckCopyCommandsValidity<MailMessageSummary>(CopyMailMessageSummary, excludedProperties: new[]
            {
                nameof(MailMessageSummary.CombinedFlags),
                nameof(MailMessageSummary.LocalDate),
                nameof(MailMessageSummary.LocalDeliveryDate),
                nameof(MailMessageSummary.AttachmentsCountCache),
                nameof(MailMessageSummary.HasAttachments),
                nameof(MailMessageSummary.OldFolderId),
                nameof(MailMessageSummary.IsNew),
                nameof(MailMessageSummary.SetClientFlagBits),
                nameof(MailMessageSummary.ClearedClientFlagBits),
            });

            CheckCopyCommandsValidity<MailMessageSummaryAddress>(CopyMailMessageSummaryAddress, excludedProperties: new[]
            {
                nameof(MailMessageSummaryAddress.IsNew),
            });

            CheckCopyCommandsValidity<MailMessagePart>(CopyMailMessagePart, excludedProperties: new[]
            {
                nameof(MailMessagePart.IsNew),
            });

            CheckCopyCommandsValidity<MailMessagePartHeader>(CopyMailMessagePartHeader, excludedProperties: new[]
            {
                nameof(MailMessagePartHeader.IsNew),
            });

            CheckCopyCommandsValidity<MailMessagePartBody>(CopyMailMessagePartBody, excludedProperties: new[]
            {
                nameof(MailMessagePartBody.IsNew),
            });
        }

        /// <summary>
        /// Finds the public instance properties of T whose type is scalar-like, meaning a value
        /// type, string or enum, or an array or ICollection&lt;&gt; of those. It drops the excluded
        /// names and throws if any remaining name is absent from the command text. The test is a
        /// plain substring match, so a name passes if it appears anywhere, even inside a longer
        /// name or a parameter name. A key with no command text skips the check.
        /// </summary>
        private void CheckCopyCommandsValidity<T>(string commandKey, params string[] excludedProperties)  where T : BaseDbEntity
        {
            if (commandTexts.ContainsKey(commandKey))
            {
                var commandText = commandTexts[commandKey];

                // Among generic types only the exact ICollection<> definition qualifies, so a
                // property typed as List<int> is left out; Nullable value types count as value
                // types and are included.
                var properties = typeof(T)
                    .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .Where(p => p.PropertyType.IsValueType
                                || p.PropertyType == typeof(string)
                                || p.PropertyType.IsEnum
                                || ((p.PropertyType.IsArray && (p.PropertyType.GetElementType().IsValueType || p.PropertyType.GetElementType() == typeof(string) || p.PropertyType.GetElementType().IsEnum)))
                                ||
                                (p.PropertyType.IsGenericType
                                 && p.PropertyType.GetGenericTypeDefinition() == typeof(ICollection<>)
                                 && (p.PropertyType.GetGenericArguments()[0].IsValueType || p.PropertyType.GetGenericArguments()[0] == typeof(string) || p.PropertyType.GetGenericArguments()[0].IsEnum)))
                    .ToArray();

                if (excludedProperties != null)
                {
                    properties = properties.Where(p => !excludedProperties.Contains(p.Name)).ToArray();
                }

                foreach (var property in properties)
                {
                    // For MailMessagePart, ContentMd5 passes because the text contains
                    // "ContentMd5". A new property named Priority would throw until it is added to
                    // the SQL or to the excluded list.
                    if (!commandText.Contains(property.Name))
                    {
                        throw new Exception("CommandPreparer.CheckCopyCommandsValidity failed. \r\n"
                                            + $"Property '{property.Name}' is not used in the corresponding copy command for type '{typeof(T).Name}'. \r\n"
                                            + "Either add the property to the command, or add it to the list of excluded properties.");
                    }
                }
            }
        }
    }


}
