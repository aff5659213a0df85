namespace ExcelLibInterop
{
  /// <summary>
  /// Asks the user for the password of an encrypted document when the spreadsheet engine opens it: at once, or
  /// later through the pending result (firstTry false: the last password was wrong).
  /// </summary>
  public abstract class PasswordProviderBase
  {
    public abstract string GetPassword(bool firstTry);

    public abstract void GetPasswordAsync(bool firstTry, NBStringAsyncResult result);

    public abstract void GetPasswordAsync(bool firstTry, string filePath, NBStringAsyncResult result);
  }
}
