/*
 * Wraps a PST folder for the import tree with its type, display name and an import switch. Child
 * wrappers are built lazily and skip configuration, homepage and journal containers.
 */
using System.Collections.Generic;
using System.Linq;
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst;

internal class PstImportFolder : IPstImportFolder
{
    List<PstImportFolder> subfolders;
    static string[] ignoredFolderTypes;

    static PstImportFolder()
    {
        ignoredFolderTypes = new[]
        {
            "IPF.Configuration",
            "IPF.Note.OutlookHomepage",
            "IPF.Journal"
        };
    }
    
    public PstImportFolder(Folder folder)
    {
        Folder = folder;
        Import = true;
        try
        {
            // If the type cannot be determined, the folder is marked Unknown and excluded from
            // import instead of failing construction.
            FolderType = Helper.DetermineFolderType(folder);
        }
        catch
        {
            Import = false;
            FolderType = FolderType.Unknown;
        }
    }

    public Folder Folder { get; }
    
    public FolderType FolderType { get; }

    public bool IsHidden => Folder.IsHidden;
    
    public string DisplayName => Folder.Name ?? Folder.Comment ?? string.Empty;

    public bool Import { get; set; }

    public IEnumerable<IPstImportFolder> GetSubfolders()
    {
        // Children are built on the first call and cached, so later calls return the same objects
        // and any Import changes on them are kept.
        if (subfolders == null)
        {
            subfolders = new List<PstImportFolder>(Folder.Folders
                .Where(f => !(ignoredFolderTypes.Contains(f.ContainerClass)))
                .Select(f => new PstImportFolder(f)));
        }
        return subfolders;
    }

    public bool HasSubfolders()
    {
        return GetSubfolders().Count() > 0;
    }
}
