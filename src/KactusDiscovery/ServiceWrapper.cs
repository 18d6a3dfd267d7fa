using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal WCF de T hacia el servidor de aplicaciones Kactus
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            // No transport security; the server must listen on this same /KSoMaleg path.
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/KSoMaleg"));
            Channel = factory.CreateChannel();
        }
    }
}
