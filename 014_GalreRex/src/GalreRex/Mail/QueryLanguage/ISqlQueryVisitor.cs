/*
 * Declares the single entry point that turns a query expression string into a
 * SqlQueryVisitorResult.
 */
using Antlr4.Runtime.Misc;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using OfficeSuite.Mail.QueryLanguage.Utils;
using OfficeSuite.Mail.QueryLanguage.Contacts;
using System.Data.Common;

namespace OfficeSuite.Mail.QueryLanguage;

public interface ISqlQueryVisitor
{
    SqlQueryVisitorResult Visit(string expression);
}
