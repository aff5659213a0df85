/*
 * Builds the fixed list of schema migrations for every store kind once, in the static constructor,
 * and hands it out through Migrations. Each entry names a store kind by its class, a from-version,
 * a to-version, a database name ("main", or "part_content" for mail) and the SQL script files for
 * that step, or null when the step has none. Besides single steps n→n+1, some stores get entries
 * starting at 0 that jump straight to a later version with a full script. The highest to-version
 * listed for every store kind is 27.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Storage.Migrations
{
    internal class MigrationDefinitions
    {
        /// <summary>
        /// Filled only by the static constructor; the order of the Add calls is the order callers
        /// see through Migrations.
        /// </summary>
        static List<Migration> migrations;

        /// <summary>
        /// Runs once, before the first access to Migrations, so the list is complete by the time
        /// any caller reads it.
        /// </summary>
        static MigrationDefinitions()
        {
            migrations = new List<Migration>();

            // Arguments are from-version, to-version, database name and script files; this entry
            // takes the account settings "main" database from 0 to 1 with one script.
            migrations.Add(new AccountSettingsStoreMigration(0, 1, "main", new[] { "AccountStore_main_Migration_0_1.sql" }));
            // Mail entries come in pairs, one for "main" and one for "part_content", with the same
            // from and to versions.
            migrations.Add(new MailAccountStoreMigration(0, 1, "main", new[] { "MailStore_mail_data_Migration_0_1.sql" }));
            migrations.Add(new MailAccountStoreMigration(0, 1, "part_content", new[] { "MailStore_part_content_Migration_0_1.sql" }));

            // A null script list marks a step with no SQL files of its own, as for most entries
            // below.
            migrations.Add(new AccountSettingsStoreMigration(1, 2, "main", null));
            // Listed beside the 1→2 step: a store at 0 has a direct 0→2 script and a store at 1
            // has the empty 1→2 step, so both have an entry ending at 2.
            migrations.Add(new AccountSettingsStoreMigration(0, 2, "main", new[] { "AccountStore_main_Migration_0_2.sql" }));
            migrations.Add(new MailAccountStoreMigration(0, 2, "main", new[] { "MailStore_mail_data_Migration_0_2.sql" }));
            migrations.Add(new MailAccountStoreMigration(0, 2, "part_content", new[] { "MailStore_part_content_Migration_0_2.sql" }));

            // The mail index database starts with an empty 0→1 step; its first script comes with
            // 1→2 on the next line.
            migrations.Add(new MailAccountIndexStoreMigration(0, 1, "main", null));
            // The script file name uses an AccountStore prefix, so file names do not follow the
            // class names one to one.
            migrations.Add(new MailAccountIndexStoreMigration(1, 2, "main", new[] { "AccountStore_mail_index_Migration_1_2.sql" }));
            // From here each version bump is listed as one group, one entry per store kind and
            // database, mostly with null scripts.
            migrations.Add(new AccountSettingsStoreMigration(2, 3, "main", null));
            // Only the mail "main" database has a script for 2→3; its "part_content" partner is
            // empty.
            migrations.Add(new MailAccountStoreMigration(2, 3, "main", new[] { "AccountStore_mail_data_Migration_2_3.sql" }));
            migrations.Add(new MailAccountStoreMigration(2, 3, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(2, 3, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(3, 4, "main", null));
            migrations.Add(new MailAccountStoreMigration(3, 4, "main", null));
            migrations.Add(new MailAccountStoreMigration(3, 4, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(3, 4, "main", null));
            // Calendar stores first appear here with a direct 0→4 script, so they have no 0→1
            // through 3→4 entries and their steps continue from 4.
            migrations.Add(new CalendarAccountStoreMigration(0, 4, "main", new[] { "CalendarAccountStore_main_Migration_0_4.sql" }));
            migrations.Add(new AccountSettingsStoreMigration(4, 5, "main", null));
            migrations.Add(new MailAccountStoreMigration(4, 5, "main", null));
            migrations.Add(new MailAccountStoreMigration(4, 5, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(4, 5, "main", null));
            // First single-step calendar script; from here the calendar has an entry for every
            // n→n+1 up to 27.
            migrations.Add(new CalendarAccountStoreMigration(4, 5, "main", new[] { "CalendarAccountStore_main_Migration_4_5.sql" }));
            migrations.Add(new AccountSettingsStoreMigration(5, 6, "main", null));
            migrations.Add(new MailAccountStoreMigration(5, 6, "main", new[] { "AccountStore_mail_data_Migration_5_6.sql" }));
            migrations.Add(new MailAccountStoreMigration(5, 6, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(5, 6, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(5, 6, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(6, 7, "main", null));
            migrations.Add(new MailAccountStoreMigration(6, 7, "main", null));
            migrations.Add(new MailAccountStoreMigration(6, 7, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(6, 7, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(6, 7, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(7, 8, "main", null));
            migrations.Add(new MailAccountStoreMigration(7, 8, "main", null));
            migrations.Add(new MailAccountStoreMigration(7, 8, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(7, 8, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(7, 8, "main", new[] { "CalendarAccountStore_main_Migration_7_8.sql" }));
            migrations.Add(new AccountSettingsStoreMigration(8, 9, "main", null));
            migrations.Add(new MailAccountStoreMigration(8, 9, "main", new[] { "AccountStore_mail_data_Migration_8_9.sql" }));
            migrations.Add(new MailAccountStoreMigration(8, 9, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(8, 9, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(8, 9, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(9, 10, "main", null));
            migrations.Add(new MailAccountStoreMigration(9, 10, "main", null));
            migrations.Add(new MailAccountStoreMigration(9, 10, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(9, 10, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(9, 10, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(10, 11, "main", null));
            migrations.Add(new MailAccountStoreMigration(10, 11, "main", null));
            migrations.Add(new MailAccountStoreMigration(10, 11, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(10, 11, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(10, 11, "main", null));
            // Contacts stores start at version 11 through a direct 0→11 script, then follow single
            // steps from 11→12 on.
            migrations.Add(new ContactsAccountStoreMigration(0, 11, "main", new[] { "ContactsAccountStore_main_Migration_0_11.sql" }));
            migrations.Add(new AccountSettingsStoreMigration(11, 12, "main", null));
            migrations.Add(new MailAccountStoreMigration(11, 12, "main", null));
            migrations.Add(new MailAccountStoreMigration(11, 12, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(11, 12, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(11, 12, "main", null));
            // The first contacts single step, 11→12, carries no script.
            migrations.Add(new ContactsAccountStoreMigration(11, 12, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(12, 13, "main", null));
            migrations.Add(new MailAccountStoreMigration(12, 13, "main", null));
            migrations.Add(new MailAccountStoreMigration(12, 13, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(12, 13, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(12, 13, "main", null));
            // Contacts 12→13 carries a script while every other store's 12→13 entry is null.
            migrations.Add(new ContactsAccountStoreMigration(12, 13, "main", new[] { "ContactsAccountStore_main_Migration_12_13.sql" }));
            migrations.Add(new AccountSettingsStoreMigration(13, 14, "main", null));
            migrations.Add(new MailAccountStoreMigration(13, 14, "main", null));
            migrations.Add(new MailAccountStoreMigration(13, 14, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(13, 14, "main", null));
            // Calendar main has scripts in three successive groups: 13→14, 14→15 and 15→16.
            migrations.Add(new CalendarAccountStoreMigration(13, 14, "main", new[] { "CalendarAccountStore_main_Migration_13_14.sql" }));
            migrations.Add(new ContactsAccountStoreMigration(13, 14, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(14, 15, "main", null));
            migrations.Add(new MailAccountStoreMigration(14, 15, "main", null));
            migrations.Add(new MailAccountStoreMigration(14, 15, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(14, 15, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(14, 15, "main", new[] { "CalendarAccountStore_main_Migration_14_15.sql" }));
            migrations.Add(new ContactsAccountStoreMigration(14, 15, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(15, 16, "main", null));
            migrations.Add(new MailAccountStoreMigration(15, 16, "main", null));
            migrations.Add(new MailAccountStoreMigration(15, 16, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(15, 16, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(15, 16, "main", new[] { "CalendarAccountStore_main_Migration_15_16.sql" }));
            // The calendar index database enters at 16 through a 0→16 script; it shares the name
            // "main" with the calendar store but uses its own migration class.
            migrations.Add(new CalendarAccountIndexStoreMigration(0, 16, "main", new[] { "CalendarAccountStore_index_Migration_0_16.sql" }));
            migrations.Add(new ContactsAccountStoreMigration(15, 16, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(16, 17, "main", null));
            // In this group both mail databases are listed with full scripts from 0 straight to
            // 17.
            migrations.Add(new MailAccountStoreMigration(0, 17, "main", new[] { "MailStore_mail_data_Migration_0_17.sql" }));
            migrations.Add(new MailAccountStoreMigration(0, 17, "part_content", new[] { "MailStore_part_content_Migration_0_17.sql" }));
            // The mail index keeps its ordinary single step in this group.
            migrations.Add(new MailAccountIndexStoreMigration(16, 17, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(16, 17, "main", null));
            migrations.Add(new CalendarAccountIndexStoreMigration(16, 17, "main", null));
            migrations.Add(new ContactsAccountStoreMigration(16, 17, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(17, 18, "main", null));
            migrations.Add(new MailAccountStoreMigration(17, 18, "main", null));
            migrations.Add(new MailAccountStoreMigration(17, 18, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(17, 18, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(17, 18, "main", null));
            migrations.Add(new CalendarAccountIndexStoreMigration(17, 18, "main", null));
            migrations.Add(new ContactsAccountStoreMigration(17, 18, "main", null));
            // A second full contacts script, 0→18, sits beside the 0→11 script and the 17→18 step,
            // so a contacts store at 0 has entries ending at both 11 and 18.
            migrations.Add(new ContactsAccountStoreMigration(0, 18, "main", new[] { "ContactsAccountStore_main_Migration_0_18.sql" }));
            migrations.Add(new AccountSettingsStoreMigration(18, 19, "main", null));
            migrations.Add(new MailAccountStoreMigration(18, 19, "main", null));
            migrations.Add(new MailAccountStoreMigration(18, 19, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(18, 19, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(18, 19, "main", null));
            migrations.Add(new CalendarAccountIndexStoreMigration(18, 19, "main", null));
            migrations.Add(new ContactsAccountStoreMigration(18, 19, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(19, 20, "main", null));
            migrations.Add(new MailAccountStoreMigration(19, 20, "main", null));
            migrations.Add(new MailAccountStoreMigration(19, 20, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(19, 20, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(19, 20, "main", null));
            migrations.Add(new CalendarAccountIndexStoreMigration(19, 20, "main", null));
            // Contacts main gets its 19→20 script in the same group that introduces the contacts
            // index.
            migrations.Add(new ContactsAccountStoreMigration(19, 20, "main", new[] { "ContactsAccountStore_main_Migration_19_20.sql" }));
            // The contacts index enters at 20 through a 0→20 script; from 20→21 on, each group
            // lists eight single steps, one per store kind and database.
            migrations.Add(new ContactsAccountIndexStoreMigration(0, 20, "main", new[] { "ContactsAccountStore_index_Migration_0_20.sql" }));
            migrations.Add(new AccountSettingsStoreMigration(20, 21, "main", null));
            migrations.Add(new MailAccountStoreMigration(20, 21, "main", null));
            // The only single-step script for "part_content" in this list.
            migrations.Add(new MailAccountStoreMigration(20, 21, "part_content", new[] { "AccountStore_part_content_Migration_20_21.sql" }));
            migrations.Add(new MailAccountIndexStoreMigration(20, 21, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(20, 21, "main", null));
            migrations.Add(new CalendarAccountIndexStoreMigration(20, 21, "main", null));
            migrations.Add(new ContactsAccountStoreMigration(20, 21, "main", null));
            migrations.Add(new ContactsAccountIndexStoreMigration(20, 21, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(21, 22, "main", null));
            migrations.Add(new MailAccountStoreMigration(21, 22, "main", null));
            migrations.Add(new MailAccountStoreMigration(21, 22, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(21, 22, "main", null));
            // Calendar main has scripts again at 21→22 and 22→23, and in the 22→23 group contacts
            // main has one too.
            migrations.Add(new CalendarAccountStoreMigration(21, 22, "main", new[] { "CalendarAccountStore_main_Migration_21_22.sql" }));
            migrations.Add(new CalendarAccountIndexStoreMigration(21, 22, "main", null));
            migrations.Add(new ContactsAccountStoreMigration(21, 22, "main", null));
            migrations.Add(new ContactsAccountIndexStoreMigration(21, 22, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(22, 23, "main", null));
            migrations.Add(new MailAccountStoreMigration(22, 23, "main", null));
            migrations.Add(new MailAccountStoreMigration(22, 23, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(22, 23, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(22, 23, "main", new[] { "CalendarAccountStore_main_Migration_22_23.sql" }));
            migrations.Add(new CalendarAccountIndexStoreMigration(22, 23, "main", null));
            migrations.Add(new ContactsAccountStoreMigration(22, 23, "main", new[] { "ContactsAccountStore_main_Migration_22_23.sql" }));
            migrations.Add(new ContactsAccountIndexStoreMigration(22, 23, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(23, 24, "main", null));
            migrations.Add(new MailAccountStoreMigration(23, 24, "main", null));
            // The 23→24 group also adds full 0→24 scripts for both mail databases and the
            // calendar, each placed right after the matching 23→24 step.
            migrations.Add(new MailAccountStoreMigration(0, 24, "main", new[] { "MailStore_mail_data_Migration_0_24.sql" }));
            migrations.Add(new MailAccountStoreMigration(23, 24, "part_content", null));
            migrations.Add(new MailAccountStoreMigration(0, 24, "part_content", new[] { "MailStore_part_content_Migration_0_24.sql" }));
            migrations.Add(new MailAccountIndexStoreMigration(23, 24, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(23, 24, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(0, 24, "main", new[] { "CalendarAccountStore_main_Migration_0_24.sql" }));
            migrations.Add(new CalendarAccountIndexStoreMigration(23, 24, "main", null));
            migrations.Add(new ContactsAccountStoreMigration(23, 24, "main", null));
            migrations.Add(new ContactsAccountIndexStoreMigration(23, 24, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(24, 25, "main", null));
            migrations.Add(new MailAccountStoreMigration(24, 25, "main", null));
            migrations.Add(new MailAccountStoreMigration(24, 25, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(24, 25, "main", null));
            // Calendar main has scripts for 24→25 and 25→26, while every other entry in those two
            // groups is null.
            migrations.Add(new CalendarAccountStoreMigration(24, 25, "main", new[] { "CalendarAccountStore_main_Migration_24_25.sql" }));
            migrations.Add(new CalendarAccountIndexStoreMigration(24, 25, "main", null));
            migrations.Add(new ContactsAccountStoreMigration(24, 25, "main", null));
            migrations.Add(new ContactsAccountIndexStoreMigration(24, 25, "main", null));
            migrations.Add(new AccountSettingsStoreMigration(25, 26, "main", null));
            migrations.Add(new MailAccountStoreMigration(25, 26, "main", null));
            migrations.Add(new MailAccountStoreMigration(25, 26, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(25, 26, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(25, 26, "main", new[] { "CalendarAccountStore_main_Migration_25_26.sql" }));
            migrations.Add(new CalendarAccountIndexStoreMigration(25, 26, "main", null));
            migrations.Add(new ContactsAccountStoreMigration(25, 26, "main", null));
            migrations.Add(new ContactsAccountIndexStoreMigration(25, 26, "main", null));
            // Last account-store group, 26→27; every entry is null, so these store kinds reach 27
            // without a new script.
            migrations.Add(new AccountSettingsStoreMigration(26, 27, "main", null));
            migrations.Add(new MailAccountStoreMigration(26, 27, "main", null));
            migrations.Add(new MailAccountStoreMigration(26, 27, "part_content", null));
            migrations.Add(new MailAccountIndexStoreMigration(26, 27, "main", null));
            migrations.Add(new CalendarAccountStoreMigration(26, 27, "main", null));
            migrations.Add(new CalendarAccountIndexStoreMigration(26, 27, "main", null));
            migrations.Add(new ContactsAccountStoreMigration(26, 27, "main", null));
            migrations.Add(new ContactsAccountIndexStoreMigration(26, 27, "main", null));

            // Application store migrations
            migrations.Add(new ApplicationStoreMigration(0, 1, "main", new[] { "ApplicationStore_Migration_0_1.sql" }));
            // Application store has the same start as account settings: an empty 1→2 step beside a
            // direct 0→2 script.
            migrations.Add(new ApplicationStoreMigration(1, 2, "main", null));
            migrations.Add(new ApplicationStoreMigration(0, 2, "main", new[] { "ApplicationStore_Migration_0_2.sql" }));
            // Worked example: an application store at version 5 has 22 single-step entries up to
            // 27 (5→6 through 26→27), and only four of them carry scripts: 6→7, 8→9, 18→19 and
            // 26→27.
            migrations.Add(new ApplicationStoreMigration(2, 3, "main", null));
            migrations.Add(new ApplicationStoreMigration(3, 4, "main", null));
            migrations.Add(new ApplicationStoreMigration(4, 5, "main", null));
            migrations.Add(new ApplicationStoreMigration(5, 6, "main", null));
            migrations.Add(new ApplicationStoreMigration(6, 7, "main", new[] { "ApplicationStore_Migration_6_7.sql" }));
            migrations.Add(new ApplicationStoreMigration(7, 8, "main", null));
            migrations.Add(new ApplicationStoreMigration(8, 9, "main", new[] { "ApplicationStore_Migration_8_9.sql" }));
            migrations.Add(new ApplicationStoreMigration(9, 10, "main", null));
            migrations.Add(new ApplicationStoreMigration(10, 11, "main", null));
            migrations.Add(new ApplicationStoreMigration(11, 12, "main", null));
            migrations.Add(new ApplicationStoreMigration(12, 13, "main", null));
            migrations.Add(new ApplicationStoreMigration(13, 14, "main", null));
            migrations.Add(new ApplicationStoreMigration(14, 15, "main", null));
            migrations.Add(new ApplicationStoreMigration(15, 16, "main", null));
            migrations.Add(new ApplicationStoreMigration(16, 17, "main", null));
            migrations.Add(new ApplicationStoreMigration(17, 18, "main", null));
            migrations.Add(new ApplicationStoreMigration(18, 19, "main", new[] { "ApplicationStore_Migration_18_19.sql" }));
            migrations.Add(new ApplicationStoreMigration(19, 20, "main", null));
            migrations.Add(new ApplicationStoreMigration(20, 21, "main", null));
            migrations.Add(new ApplicationStoreMigration(21, 22, "main", null));
            migrations.Add(new ApplicationStoreMigration(22, 23, "main", null));
            migrations.Add(new ApplicationStoreMigration(23, 24, "main", null));
            migrations.Add(new ApplicationStoreMigration(24, 25, "main", null));
            migrations.Add(new ApplicationStoreMigration(25, 26, "main", null));
            // Written as a collection expression instead of new[]; it still passes one script file
            // name.
            migrations.Add(new ApplicationStoreMigration(26, 27, "main", ["ApplicationStore_Migration_26_27.sql"]));

            ValidateMigrationDefinitions();
        }

        /// <summary>
        /// Returns the same static list on every call, typed as IEnumerable, in insertion order;
        /// nothing is filtered or sorted here.
        /// </summary>
        public static IEnumerable<Migration> Migrations
        {
            get { return migrations; }
        }

        static void ValidateMigrationDefinitions()
        {
        }
    }
}
