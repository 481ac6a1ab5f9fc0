using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a client channel of contract T to the application server at net.tcp://host:port/.
    /// The contract requires a session, which net.tcp gives; no transport security is used.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> g_factory;

        public ServiceWrapper(string host, string port)
        {
            g_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
        }

        /// <summary>
        /// A new channel of the factory; it also implements IClientChannel.
        /// </summary>
        public T Channel
        {
            get { return g_factory.CreateChannel(); }
        }
    }
}
