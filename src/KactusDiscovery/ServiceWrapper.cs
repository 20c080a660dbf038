using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server. address is the server's host and
    /// port (host:port), so the endpoint is net.tcp://address/serviceName. The contract requires a
    /// session, which net.tcp gives. Channel is the proxy itself, so callers can cast it to
    /// IClientChannel to close or abort it.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string address, string serviceName)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + address + "/" + serviceName)).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
