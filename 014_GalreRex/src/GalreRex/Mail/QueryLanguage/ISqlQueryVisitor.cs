using Antlr4.Runtime.Misc;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using GalreRex.Mail.QueryLanguage.Utils;
using static GalreRex.Mail.QueryLanguage.Contacts.ContactExprFactory;
using GalreRex.Mail.QueryLanguage.Contacts;
using System.Data.Common;

namespace GalreRex.Mail.QueryLanguage;

/// <summary>
/// Turns a query string into a database query result; callers pass the raw expression, not a parsed
/// tree.
/// </summary>
public interface ISqlQueryVisitor
{
    SqlQueryVisitorResult Visit(string expression);
}
