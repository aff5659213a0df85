namespace OfficeSuite.Storage.Cache
{
    /// <summary>
    /// Holds one loaded value until it is cleared; callers lock the cache around a read and its load.
    /// </summary>
    public class DataCache<T> where T : class
    {
        public T Data { get; private set; }

        public bool IsEmpty => Data == null;

        public void Set(T data)
        {
            Data = data;
        }

        public void Clear()
        {
            Data = null;
        }
    }
}
