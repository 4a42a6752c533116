using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmZalvonixBD;
using KNmZalvonixWCF;
using Xunit;

namespace KNmZalvonixBD.Tests
{
    // Cada prueba usa KNmZalvonix como un cliente COM, contra el servidor de reemplazo alojado en un puerto de loopback.
    public class KNmZalvonixTests : IDisposable
    {
        string puerto;
        ServiceHost host;
        KNmZalvonix server = new KNmZalvonix();

        public KNmZalvonixTests()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            host = ServidorKNmZalvonix.Abrir(puerto);
            server.Set_Appserver("localhost", puerto);
        }

        public void Dispose()
        {
            server.Dispose();
            host.Close();
        }

        [Fact]
        public void ProgramLogin_DevuelveLosDatosDelServidorOSuRechazo()
        {
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave vacíos", error);
        }
    }
}
