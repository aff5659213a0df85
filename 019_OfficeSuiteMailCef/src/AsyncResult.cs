namespace OfficeSuite.Mail.Cef
{
    /// <summary>
    /// The answer that a processor hands back to the page, sent as JSON ({ "result": ... }).
    /// </summary>
    public class AsyncResult<T>
    {
        public AsyncResult(T result)
        {
            Result = result;
        }

        public T Result { get; }
    }
}
