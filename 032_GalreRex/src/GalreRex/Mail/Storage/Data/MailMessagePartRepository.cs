/*
 * Reads and deletes the parts of stored mail messages, looking them up by id, by owning summary,
 * or by summary plus a content filter. The filtered reads build parameterised SQL and pass it to
 * GetInternal. One keeps parts whose Types bit flags mark a message body or a report body. The
 * other keeps parts whose media type and subtype match one of the given pairs.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Data
{
    public class MailMessagePartRepository : BaseDbRepository<MailMessagePart>
    {
        #region cTor

        public MailMessagePartRepository (IDbQueryExecutor queryExecutor)
            : base(queryExecutor) { }

        #endregion

        #region IDbRepository<MailMessagePart>

        protected override MailMessagePart CreateInstance()
        {
            return new MailMessagePart();
        }

        public override void Delete(MailMessagePart entity)
        {
            Query<MailMessagePart> query = new Query<MailMessagePart>().Where(x => x.Id == entity.Id);
            Delete(query);
        }

        public override MailMessagePart Get(int id)
        {
            Query<MailMessagePart> query = new Query<MailMessagePart>().Where(m => m.Id == id);
            return FirstOrDefault(query);
        }

        /// <summary>
        /// Types holds bit flags, so a part is kept when either flag bit is set, even alongside
        /// other flags. The flag values are written into the SQL as numbers, while the summary id
        /// goes in as a parameter.
        /// </summary>
        public IEnumerable<MailMessagePart> GetBodies(int summaryId)
        {
            string sql = "SELECT * FROM " + nameof(MailMessagePart) + " WHERE " + nameof(MailMessagePart.SummaryId) + " = @" + nameof(MailMessagePart.SummaryId) 
                + @"
AND (("+ nameof(MailMessagePart.Types) + " & " + ((int)(MailMessagePartTypes.MessageBody)).ToString() + ") <> 0 OR ("
+ nameof(MailMessagePart.Types) + " & " + ((int)(MailMessagePartTypes.ReportBody)).ToString() + ") <> 0);";

            List<SQLiteParameter> dbParameters = new List<SQLiteParameter>()
            {
                new SQLiteParameter(nameof(MailMessagePart.SummaryId), summaryId)
            };

            using (SQLiteCommand command = new SQLiteCommand(sql))
            {
                command.Parameters.AddRange(dbParameters.ToArray());
                return GetInternal(command);
            }
        }
        /// <summary>
        /// Gets the inline calendar mail message parts which have one of the given mimetypes from the given mail message summary.
        /// </summary>
        /// <param name="summaryId">The id of the mail message summary.</param>
        /// <param name="calendarMimeTypes">one dimensional arrays of mimetypes that will be considered as  calendar messages.</param>
        public IEnumerable<MailMessagePart> GetCalendarParts(int summaryId, string[][] calendarMimeTypes)
        {
            StringBuilder calendarPartQuery = new StringBuilder(@"SELECT * FROM  MailMessagePart 
                WHERE SummaryId = @SummaryId AND ");
            calendarPartQuery.Append(" (");

            List<SQLiteParameter> dbParameters = new List<SQLiteParameter>()
            {
                new SQLiteParameter(nameof(MailMessagePart.SummaryId), summaryId)
            };
            // Each pair takes two parameters in turn, so pair k uses p(2k) and p(2k+1). With two
            // pairs the filter reads ((ContentMediaType=@p0 AND ContentMediaSubType=@p1) OR
            // (ContentMediaType=@p2 AND ContentMediaSubType=@p3)). Each inner array needs at least
            // two entries, and only the first two are read.
            int parameterIndex = 0;
            foreach (var mimeType in calendarMimeTypes)
            {
                SQLiteParameter mimeTypeParameter = new SQLiteParameter(string.Format("p{0}", parameterIndex++), mimeType[0]);
                SQLiteParameter mimeSubTypeParameter = new SQLiteParameter(string.Format("p{0}", parameterIndex++), mimeType[1]);

                dbParameters.Add(mimeTypeParameter);
                dbParameters.Add(mimeSubTypeParameter);
                calendarPartQuery.Append("(" + nameof(MailMessagePart.ContentMediaType) + "=@" + mimeTypeParameter.ParameterName +
                                            " AND " + nameof(MailMessagePart.ContentMediaSubType) + "=@" + mimeSubTypeParameter.ParameterName + ")");
                // OR is appended after every pair except one that is the same array instance as
                // the last element of the outer array.
                if (mimeType != calendarMimeTypes[calendarMimeTypes.Length - 1])
                {
                    calendarPartQuery.Append(" OR ");
                }
            }
            calendarPartQuery.Append(")");

            using (SQLiteCommand command = new SQLiteCommand(calendarPartQuery.ToString()))
            {
                command.Parameters.AddRange(dbParameters.ToArray());
                return GetInternal(command);
            }
        }

        /// <summary>
        /// Returns every part of the summary with no type filter, so attachments and bodies alike
        /// are included.
        /// </summary>
        public IEnumerable<MailMessagePart> GetParts(int summaryId)
        {
            Query<MailMessagePart> query = new Query<MailMessagePart>().Where(p => p.SummaryId == summaryId);
            return base.Get(query);
        }

        #endregion
    }
}
