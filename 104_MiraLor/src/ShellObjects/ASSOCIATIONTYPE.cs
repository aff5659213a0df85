/*
 * Lists four association kinds: file extension, URL protocol, Start menu client and MIME type,
 * valued 0 to 3.
 */
using System.Runtime.InteropServices;

namespace ShellObjects;

[TypeIdentifier("50A7E9B1-70EF-11D1-B75A-00A0C90564FE", "ShellObjects.ASSOCIATIONTYPE")]
public enum ASSOCIATIONTYPE
{
    AT_FILEEXTENSION,
    AT_URLPROTOCOL,
    AT_STARTMENUCLIENT,
    AT_MIMETYPE
}
