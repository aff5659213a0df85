namespace OfficeSuite.Organizer.Storage;

public struct ContextCreationOptions
{
   #region Public Properties

   /// <summary>
   ///    Open readonly connection.
   ///    Use readonly connection only if you don't need to save data.
   /// </summary>
   public bool ReadOnly { get; set; }

   #endregion Public Properties
}
