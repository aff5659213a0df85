/*
 * Key/value entity whose Key and Value start empty and ignore null assignments, so neither ever
 * reads as null.
 */
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Organizer.Storage.Entities
{

  public class KeyValueDbEntity : BaseDbEntity
  {

    public string Key
    {
      get => this.key;
      set
      {
        // A null assignment is dropped silently and the previous key stays.
        if (value != null)
        {
          this.key = value;
        }
      }
    }

    public string Value
    {
      get => this.value;
      set
      {
        if (value != null)
        {
          this.value = value;
        }
      }
    }

    private string key = string.Empty;
    private string value = string.Empty;

  }

}
