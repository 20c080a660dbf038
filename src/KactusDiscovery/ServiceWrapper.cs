using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server. valueA is the server's host and port
    /// (host:port) and valueB the service's name, so the endpoint is net.tcp://valueA/valueB. The
    /// contract requires a session, which net.tcp gives. Channel is the proxy itself, so callers
    /// can cast it to IClientChannel to close or abort it.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB)).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
