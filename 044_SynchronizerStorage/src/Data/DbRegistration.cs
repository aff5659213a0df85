/*
 * Maps the registration table of the Gcm database, one row per AppId, holding identifiers,
 * credentials and a last validation time.
 */
using LinqToDB.Mapping;
using System;

namespace Synchronizer.Storage.Data
{
    [Table(Name = "registration")]
    public class DbRegistration
    {
        [Column(Name = "AppId"), PrimaryKey]
        public string AppId { get; set; }

        /// <summary>
        /// AndroidId and SecurityToken are stored as 64-bit integers, not strings.
        /// </summary>
        [Column(Name = "AndroidId")]
        public long AndroidId { get; set; }

        [Column(Name = "SecurityToken")]
        public long SecurityToken { get; set; }

        [Column(Name = "AuthenticationSecret")]
        public string AuthenticationSecret { get; set; }

        [Column(Name = "PrivateKey")]
        public string PrivateKey { get; set; }

        [Column(Name = "LastValidatedUtc")]
        public DateTime LastValidatedUtc { get; set; }

        [Column(Name = "AuthorizedEntity")]
        public string AuthorizedEntity { get; set; }
    }
}
