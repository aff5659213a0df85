/*
 * Folder entity whose settable fields record change tracking: each setter writes the field and
 * calls AddDirtyProperty only when the new value differs, so assigning an equal value leaves the
 * entity clean. HasSubfolders is a plain auto-property and never marks anything dirty. The
 * explicit IFolder members expose the integer ids as unsigned values by casting.
 */
using GalreRex.Organizer.Common.Enums;
using GalreRex.Organizer.Common.Interfaces;
using GalreRex.Storage.Data;

namespace GalreRex.Organizer.Storage.Entities
{

  /// <summary>
  /// Folder entity base class, stores all data fields, and implements <see cref="IFolder"/>
  /// </summary>
  /// <remarks>This class created as base type to properly separate local or remote database storage data</remarks>
  public abstract class FolderBase : BaseDbEntity, INamedObject, IFolder
  {
    public abstract bool IsRoot { get; }

    /// <summary>
    /// A null parent id is a distinct value, so changing between null and a number counts as a
    /// change.
    /// </summary>
    public int? ParentFolderId
    {
      get => parentFolderId;
      set
      {
        if (parentFolderId != value)
        {
          parentFolderId = value;
          AddDirtyProperty(nameof(ParentFolderId));
        }
      }
    }

    public FolderFlags FolderFlags
    {
      get => folderFlags;
      set
      {
        if (folderFlags != value)
        {
          folderFlags = value;
          AddDirtyProperty(nameof(FolderFlags));
        }
      }
    }

    public string Name
    {
      get => name;
      set
      {
        if (name != value)
        {
          name = value;
          AddDirtyProperty(nameof(Name));
        }
      }
    }

    public bool Local
    {
      get => local;
      set
      {
        if (local != value)
        {
          local = value;
          AddDirtyProperty(nameof(Local));
        }
      }
    }

    /// <summary>
    /// Nullable, so null, true and false are three separate states and moving between any two marks
    /// the property dirty.
    /// </summary>
    public bool? IsChecked
    {
      get => isChecked;
      set
      {
        if (isChecked != value)
        {
          isChecked = value;
          AddDirtyProperty(nameof(IsChecked));
        }
      }
    }

    public string RemoteName
    {
      get => remoteName;
      set
      {
        if (remoteName != value)
        {
          remoteName = value;
          AddDirtyProperty(nameof(RemoteName));
        }
      }
    }

    public bool IsExpanded
    {
      get => isExpanded;
      set
      {
        if (isExpanded != value)
        {
          isExpanded = value;
          AddDirtyProperty(nameof(IsExpanded));
        }
      }
    }

    public bool HasSubfolders { get; set; }

    /// <summary>
    /// Casts the int Id to ulong for the interface view.
    /// </summary>
    ulong IFolder.Id => (ulong)Id;

    ulong? IFolder.ParentFolderId
    {
      get => (ulong?)ParentFolderId;
      // Values written through the interface are cast back to int? and go through the tracked
      // setter, so dirty marking still applies.
      set => ParentFolderId = (int?)value;
    }

    /// <summary>
    /// Goes through the FolderFlags setter, so dirty marking happens only if a bit actually
    /// changes; with flags holding 5, SetFolderFlags(2) gives 7, while SetFolderFlags(4) leaves 5
    /// and marks nothing.
    /// </summary>
    public void SetFolderFlags(FolderFlags ops) => FolderFlags |= ops;

    /// <summary>
    /// Clears only the given bits: with flags holding 7, ClearFolderFlags(4) gives 3.
    /// </summary>
    public void ClearFolderFlags(FolderFlags ops) => FolderFlags &= ~ops;


    private int? parentFolderId;

    private FolderFlags folderFlags;

    private string name;

    private bool local;

    private bool? isChecked;

    private string remoteName;

    private bool isExpanded;

  }

}
