namespace MiraLor.Migrators
{
    /// <summary>
    /// Brings the data that earlier versions kept for the program's users into this version's
    /// stores; run at every start, before the window opens. This version's stores are read in the
    /// form they are written in, so there is no step to run yet.
    /// </summary>
    public class UsersDataMigrator
    {
        public void Migrate()
        {
        }
    }
}
