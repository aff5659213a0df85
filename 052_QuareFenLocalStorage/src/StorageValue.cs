namespace QuareFen.LocalStorage
{
    /// <summary>
    /// The value of a specific key, tagged with the ID used to retrieve that value (maybe more than one key is mapped to the
    /// same value) and a version of the value.
    /// <para>IMUTABLE data class</para>
    /// </summary>
    internal readonly struct StorageValue
    {
        public StorageValue(long id,object value,long versionId,bool isDeleted)
        {
            Id = id;
            this.Value = value;
            VersionId = versionId;
            IsDeleted = isDeleted;
        }
        
        public long Id { get; }

        public object Value { get; }

        public long VersionId { get; }

        public bool IsDeleted { get; }

        /// <summary>
        /// DoesNotExists and NotSet differ only in VersionId, 0 against -1, and both have Id -1 and
        /// IsDeleted true. These are mutable static fields, not readonly.
        /// </summary>
        public static StorageValue DoesNotExists = new StorageValue(-1, default(object), 0,true);

        public static StorageValue NotSet = new StorageValue(-1, default(object), -1, true);
    }
}
