/*
 * Enumerates the kinds of part a composed mail message can hold. None is the first member, so it
 * is the zero default.
 */
using System.Diagnostics.CodeAnalysis;

namespace OfficeSuite.Mail.Core.Collections
{
    public enum CompositionPartType
    {
        None,
        Body,
        Attachment,
        InlineAttachment,
        StaticBody
    }
}
