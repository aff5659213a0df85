/*
 * Defines a WCF contract with one string-in, string-out operation and a serializable fault type
 * that carries an error message.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using OfficeSuite.Ipc;

namespace OfficeSuite.Mail.Indexer.Contacts
{
    [DataContract]
    public class ServiceFault
    {
        public ServiceFault(string message)
        {
            Message = message;
        }

        /// <summary>
        /// The private setter still lets the data contract serializer fill this when reading a
        /// fault.
        /// </summary>
        [DataMember]
        public string Message { get; private set; }
    }

    [ServiceContract]
    public interface IIndexingService : IService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string ProcessRequest(string request);
    }
}
