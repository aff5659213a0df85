using System.Runtime.InteropServices;

namespace ShellObjects;

/// <summary>
/// The Windows shell's file-association registration (COM), with the one query the suite makes: the
/// handler that is in effect for an extension.
/// </summary>
[ComImport]
[Guid("4E530B0A-E611-4C77-A3AC-9031D022281B")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IApplicationAssociationRegistration
{
    void QueryCurrentDefault(
        [MarshalAs(UnmanagedType.LPWStr)] string pszQuery,
        ASSOCIATIONTYPE atQueryType,
        ASSOCIATIONLEVEL alQueryLevel,
        [MarshalAs(UnmanagedType.LPWStr)] out string ppszAssociation);
}

[ComImport]
[Guid("4E530B0A-E611-4C77-A3AC-9031D022281B")]
[CoClass(typeof(ApplicationAssociationRegistrationClass))]
public interface ApplicationAssociationRegistration : IApplicationAssociationRegistration
{
}

[ComImport]
[Guid("591209C7-767B-42B2-9FBA-44EE4615F2C7")]
public class ApplicationAssociationRegistrationClass
{
}
