/*
 * Immutable pairing of an account id, a message part id and a composition part type.
 */
namespace OfficeSuite.Mail.Core.Collections
{
    public class AccountMessagePartIdEntity
    {
        /// <summary>
        /// JSON deserialization fills the getter-only properties through these parameters, matched
        /// by name.
        /// </summary>
        public AccountMessagePartIdEntity(int accountId, int messagePartId, CompositionPartType compositionPartType)
        {
            AccountId = accountId;
            MessagePartId = messagePartId;
            CompositionPartType = compositionPartType;
        }

        public int AccountId { get; }

        public int MessagePartId { get; }

        public CompositionPartType CompositionPartType { get; }
    }
}
