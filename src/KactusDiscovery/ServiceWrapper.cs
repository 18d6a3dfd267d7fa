using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal WCF de T hacia el servidor de aplicaciones Kactus (valueA: servidor, valueB: puerto)
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KSoMaleg"));
            Channel = factory.CreateChannel();
        }
    }
}
