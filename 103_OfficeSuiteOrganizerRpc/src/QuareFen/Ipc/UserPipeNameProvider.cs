using System;

namespace QuareFen.Ipc
{
    /// <summary>
    /// Prefixes the base name with the name of the user this process runs as.
    /// </summary>
    public class UserPipeNameProvider : IUserPipeNameProvider
    {
        public string GetUserPipeName(string name)
        {
            return $"{Environment.UserName}_{name}";
        }
    }
}
