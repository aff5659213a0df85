/*
 * Holds the file name that FileConnection builds its SQLite connections from.
 */
namespace QuareFen.LocalStorage;

public class DataSource {
  public DataSource(string fileName) {
    FileName = fileName;
  }

  public string FileName { get; }
}
