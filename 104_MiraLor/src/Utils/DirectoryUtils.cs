namespace MiraLor.Utils
{
    using System.IO;
    using System.Reflection;
    
    public static class DirectoryUtils
    {
        /// <summary>
        /// Gets current assembly real path folder (placed under "bin\[Debug|/Release]").
        /// </summary>
        /// <value>
        /// The assembly directory.
        /// </value>
        public static string AssemblyDirectory => System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    }
}
