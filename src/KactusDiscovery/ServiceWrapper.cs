using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre el canal de sesión del contrato T hacia el servidor de aplicaciones en net.tcp://servidor:puerto/
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String servidor, String puerto)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/");
            // The server endpoint must also use NetTcpBinding with SecurityMode.None, or the
            // connection cannot be set up.
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
