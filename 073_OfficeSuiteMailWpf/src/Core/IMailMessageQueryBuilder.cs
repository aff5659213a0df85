namespace OfficeSuite.Mail.Wpf.Core;

using OfficeSuite.Organizer.Wpf.Interfaces;

/// <summary>
/// The WHERE clause of the mail lists' queries over the message summaries.
/// </summary>
public interface IMailMessageQueryBuilder : IQueryBuilder
{
}
