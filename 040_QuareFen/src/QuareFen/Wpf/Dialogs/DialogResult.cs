namespace QuareFen.Wpf.Dialogs
{
    /// <summary>
    /// What a dialog action hands back: the button the user closed it with and the value chosen,
    /// for example a folder path.
    /// </summary>
    public class DialogResult<T>
    {
        public DialogResult(MessageBoxResult result, T data)
        {
            Result = result;
            Data = data;
        }

        public MessageBoxResult Result { get; }

        public T Data { get; }
    }
}
