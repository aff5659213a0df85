using System;
using System.Data;

using GalreRex.Storage.Collections;
using GalreRex.Storage.Mappings;

namespace GalreRex.Organizer.Storage.Mappings
{

  /// <summary>
  /// A Property Descriptor for strings collections that contain
  /// a single value that should be converted to a specified collection type
  /// </summary>
  /// <typeparam name="T">An entity type - will be parent of the mapper that the Property will belong to</typeparam>
  public class SingleColumnIntCollectionPropertyDescriptor<T> : PropertyDescriptor<T>
  {
    private Action<T, SingleColumnIntCollection> set;

    public Action<T, SingleColumnIntCollection> Set
    {
      get => this.set;
      set
      {
        this.set = value;
        // The read value is cast to string and then converted to SingleColumnIntCollection, so the
        // column must hold text or null.
        base.SetValue = (T m, IDataRecord d) =>
        {
          set(m, (SingleColumnIntCollection)(string)ReadValue(d));
        };
      }
    }

  }

}
