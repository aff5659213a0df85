namespace MiraLor.Controls.Dialogs.Login.Bag
{
    /// <summary>
    /// What the login steps of a wizard hand on to the steps after them: the user they signed in.
    /// </summary>
    public interface ILoginBag
    {
        User User { get; }
    }

    /// <summary>
    /// The bag of a wizard's steps; its user is the one the account service has signed in.
    /// </summary>
    public class LoginBag : ILoginBag
    {
        public User User => BrivoVia.BrivoVia.Instance.CurrentUser;
    }
}
