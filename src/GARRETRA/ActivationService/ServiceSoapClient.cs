using System.ServiceModel;
using System.ServiceModel.Channels;

namespace GARRETRA.ActivationService
{
    /// <summary>
    /// Contract of the activation web service: one SOAP operation that takes and returns XML text.
    /// </summary>
    [ServiceContract(Namespace = "http://tempuri.org/", ConfigurationName = "ActivationService.ServiceSoap")]
    public interface ServiceSoap
    {
        /// <summary>
        /// ReplyAction "*" makes the client accept the reply whatever action header the service
        /// puts on it.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/XmsRequest", ReplyAction = "*")]
        string XmsRequest(string request);
    }

    /// <summary>
    /// Client of the activation web service, in the shape a service reference generates.
    /// </summary>
    public class ServiceSoapClient : ClientBase<ServiceSoap>, ServiceSoap
    {
        /// <summary>
        /// The binding and address always come from the caller; this constructor reads no endpoint
        /// from configuration.
        /// </summary>
        public ServiceSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public string XmsRequest(string request)
        {
            return Channel.XmsRequest(request);
        }
    }
}
