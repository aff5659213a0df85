namespace QuareFen.Packages
{
    /// <summary>
    /// Creates COM objects, such as the App Installer object, for the caller.
    /// </summary>
    public interface IComInstanceProvider
    {
        /// <summary>
        /// Creates an instance of App Install COM object.
        /// </summary>
        /// <returns>
        /// <see cref="T:Windows.Win32.UI.Shell.IAppInstaller"/>.
        /// </returns>
        public T CreateInstance<T>() where T : class;
    }
}
