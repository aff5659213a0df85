/*
 * Flag set of folder and message operation kinds. Each kind is one bit, so kinds can combine, and
 * None is zero.
 */
using System;

namespace OfficeSuite.Mail.Storage.Enums;

[Flags]
public enum OperationTypes
{
   None = 0,
   FolderCreate = 1 << 0,
   FolderDelete = 1 << 1,
   FolderRenameMove = 1 << 2,
   MessageCopy = 1 << 3,
   MessageMove = 1 << 4
}
