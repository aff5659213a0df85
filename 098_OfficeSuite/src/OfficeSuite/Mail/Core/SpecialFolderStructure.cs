/*
 * Lists the special folder kinds and, for each kind, the folder names tied to it.
 * GetPredefinedSpecialFolderNames looks up one kind and returns its names as a new list.
 */
using OfficeSuite.Mail.Common.Enums;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Mail.Core
{
   public class SpecialFolderStructure
   {
      public static readonly MailFolderAttributes[] SpecialFolderAttributes =
      {
         MailFolderAttributes.Archive,
         MailFolderAttributes.Drafts,
         MailFolderAttributes.Junk,
         MailFolderAttributes.Sent,
         MailFolderAttributes.Trash
      };

      /// <summary>
      /// Its keys are exactly the five kinds in SpecialFolderAttributes, so the two collections
      /// must be changed together.
      /// </summary>
      private static readonly Dictionary<MailFolderAttributes, string[]> SpecialFolderNames = new Dictionary<MailFolderAttributes, string[]>
      {
         { MailFolderAttributes.Archive, new[] { "Archive", "Saved Mail" } },
         { MailFolderAttributes.Drafts, new[] { "Drafts", "Draft", "DraftBox" } },
         { MailFolderAttributes.Junk, new[] { "Junk", "Spam", "Junk Mail", "Bulk Mail", "Junk Email" } },
         { MailFolderAttributes.Sent, new[] { "Sent", "Sent Items", "Sent Messages", "SentBox" } },
         { MailFolderAttributes.Trash, new[] { "Trash", "Deleted", "Deleted Items", "Deleted Messages" } },
      };

      public static IEnumerable<string> GetPredefinedSpecialFolderNames(MailFolderAttributes attr)
      {
         // An attribute that is not a key, such as None, throws KeyNotFoundException; ToList
         // copies the names so callers cannot alter the shared arrays.
         return SpecialFolderNames[attr].ToList();
      }
   }
}
