namespace MiraLor.Cloud;

/// <summary>
/// Represents the session of the file.
/// </summary>
public class FileSession
{
    private string session;

    /// <summary>
    /// Private so the only way to get an instance is NewUserSession, which always sets a value.
    /// </summary>
    private FileSession()
    {
    }

    /// <summary>
    /// Creates a new user session based on the <see cref="Guid"/> hash of the new session
    /// </summary>
    /// <returns>A new FileSession instance</returns>
    public static FileSession NewUserSession()
    {
        // Each call yields a fresh random GUID string, so two sessions never share a value.
        return new FileSession
        {
            session = Guid.NewGuid().ToString()
        };
    }

    public override string ToString()
    {
        return session;
    }
}
