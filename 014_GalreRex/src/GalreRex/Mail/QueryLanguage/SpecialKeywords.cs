/*
 * Lists special query keywords; Email is the only member.
 */
namespace OfficeSuite.Mail.QueryLanguage;

public enum SpecialKeywords
{
    Email
};
