namespace OfficeSuite.Contacts.Storage.Entities;

/// <summary>
/// The modification bits of a <see cref="Contact"/>: each is the bit its setter raises, the value of its <see cref="ContactColumn"/>.
/// </summary>
public static class ContactComponent
{
    public const ulong FolderIdModified = 2ul;
    public const ulong RemoteIdModified = 4ul;
    public const ulong ComponentIdentifierModified = 8ul;
    public const ulong RemoteVersionIdModified = 16ul;
    public const ulong SyncFlagModified = 32ul;
    public const ulong LocalVersionModified = 64ul;
    public const ulong TypeModified = 128ul;
    public const ulong ClassModified = 256ul;
    public const ulong PrefixModified = 512ul;
    public const ulong FirstNameModified = 1024ul;
    public const ulong MiddleNameModified = 2048ul;
    public const ulong LastNameModified = 4096ul;
    public const ulong SuffixModified = 8192ul;
    public const ulong DisplayNameModified = 16384ul;
    public const ulong NickNameModified = 32768ul;
    public const ulong BirthdayModified = 65536ul;
    public const ulong GenderModified = 131072ul;
    public const ulong FileAsModified = 262144ul;
    public const ulong CommentModified = 524288ul;
    public const ulong DescriptionModified = 1048576ul;
    public const ulong OrganizationModified = 2097152ul;
    public const ulong TitleModified = 4194304ul;
    public const ulong AnniversaryModified = 8388608ul;
    public const ulong DepartmentModified = 16777216ul;
    public const ulong TimeZoneModified = 33554432ul;
    public const ulong FbUrlModified = 67108864ul;
    public const ulong CategoriesModified = 134217728ul;
}
