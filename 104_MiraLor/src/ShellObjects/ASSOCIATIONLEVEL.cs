/*
 * Lists three association scopes, machine, effective and user, valued 0 to 2.
 */
using System.Runtime.InteropServices;

namespace ShellObjects;

[TypeIdentifier("50A7E9B1-70EF-11D1-B75A-00A0C90564FE", "ShellObjects.ASSOCIATIONLEVEL")]
public enum ASSOCIATIONLEVEL
{
    AL_MACHINE,
    AL_EFFECTIVE,
    AL_USER
}
