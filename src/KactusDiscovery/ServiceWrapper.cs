using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates the WCF channel for contract T over NetTcp (a session, no security) to
    /// net.tcp://{valueA}/{valueB}: valueA is the application server as host:port, valueB the
    /// service's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }
    }
}
