/*
 * Serializable holder for one file path, stored in a public field.
 */
using System;

namespace OfficeSuite.Mail.Common.Mapi;

[Serializable]
public class MapiFileInfo
{
	public string FilePath;
}
