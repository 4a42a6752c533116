using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre el canal de sesión del contrato T hacia el servidor de aplicaciones en net.tcp://valueA:valueB/
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String valueA, String valueB)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/");
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
