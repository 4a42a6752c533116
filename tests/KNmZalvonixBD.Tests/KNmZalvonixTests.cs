using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KNmZalvonixWCF;
using Xunit;

namespace KNmZalvonixBD.Tests
{
    // Cada prueba usa KNmZalvonix como un cliente COM, contra el servidor de reemplazo alojado en un puerto de loopback.
    public class KNmZalvonixTests : IDisposable
    {
        string puerto;
        ServiceHost host;
        /// <summary>
        /// Created by the field initializer; the constructor gives it an address with Set_Appserver
        /// before any call.
        /// </summary>
        KNmZalvonix server = new KNmZalvonix();

        public KNmZalvonixTests()
        {
            // Port 0 makes the system pick a free port; the listener is stopped right after
            // reading it so the host can bind that same port.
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
            // The client is disposed first, while the host still runs, so its session can end on a
            // live server.
            host.Close();
        }

        /// <summary>
        /// Returns the very array it sent, so a test can change it afterwards and see what a later
        /// relogin sends.
        /// </summary>
        object[] Ingresar()
        {
            object[] datos = { "ana", "secreto" };
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(datos, out dataOut, out error));
            return datos;
        }

        // El servidor se reinicia en el mismo puerto: la sesión del canal abierto se pierde.
        void Reiniciar()
        {
            host.Close();
            // The new host shares the static provider store, so data written before the restart is
            // still found after it.
            host = ServidorKNmZalvonix.Abrir(puerto);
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

        [Fact]
        public void LecturaPorProveedor()
        {
            Ingresar();
            object ownerData = null;
            int errorCount;
            server.AS_ApplyUpdates("dspLectura", new byte[] { 1, 2, 3 }, -1, out errorCount, ref ownerData);
            // Contains rather than Equal, since the static store keeps providers written by other
            // tests in the same process.
            Assert.Contains("dspLectura", ((string)server.AS_GetProviderNames()).Split(';'));

            object parametros = DBNull.Value;
            int recsOut;
            Assert.Equal(new byte[] { 1, 2, 3 }, server.AS_GetRecords("dspLectura", -1, out recsOut, 0, null, ref parametros, ref ownerData));
            // The logged text shows the null CommandText arriving as an empty string and the
            // DBNull parameters as a one-element array holding an empty string, while a null
            // OwnerData stays null.
            Assert.Equal("AS_GetRecords(\"dspLectura\", -1, 0, \"\", [\"\"], null)", ServidorKNmZalvonix.UltimaLlamada);
            parametros = new object[] { "p1", 2 };
            server.AS_GetRecords("dspLectura", 5, out recsOut, 0, "WHERE 1", ref parametros, ref ownerData);
            Assert.Equal("AS_GetRecords(\"dspLectura\", 5, 0, \"WHERE 1\", [\"p1\", 2], null)", ServidorKNmZalvonix.UltimaLlamada);
            Assert.Equal("", parametros);

            Assert.Equal("[\"\"]", server.AS_DataRequest("dspLectura", DBNull.Value));
            Assert.Equal("dspLectura", server.AS_GetParams("dspLectura", ref ownerData));
            Assert.Equal("fila", server.AS_RowRequest("dspLectura", "fila", 1, ref ownerData));
        }

        [Fact]
        public void EscrituraPorProveedor()
        {
            Ingresar();
            object ownerData = "dueño";
            // Starts at -1 so the assertion below proves the call wrote 0 into it.
            int errorCount = -1;
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dspEscritura", new byte[] { 4 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("dueño", ownerData);

            object parametros = "p";
            // AS_Execute returns nothing, so the logged call is the only check of the arguments it
            // forwarded.
            server.AS_Execute("dspEscritura", "DELETE", ref parametros, ref ownerData);
            Assert.Equal("AS_Execute(\"dspEscritura\", \"DELETE\", \"p\", \"dueño\")", ServidorKNmZalvonix.UltimaLlamada);
        }

        [Fact]
        public void EjecutarSQL_ConLaEmpresaAsignadaOSuError()
        {
            Ingresar();
            server.AsignaEmpresa(new object[] { "01" });
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "01", "SELECT 1" }, (object[])dataOut);
            // An empty statement is refused with code 1 and a message, not with an exception.
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void Generic_EnviaDBNullComoArregloVacio()
        {
            Ingresar();
            object dataOut;
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveElRelojDelServidor()
        {
            Ingresar();
            // Client and server read the same clock here, so a one-minute window each way absorbs
            // the call time.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BitacoraDeProgramas_LlegaAlServidor()
        {
            Ingresar();
            server.ActualizarSalidas("KNmNomin");
            Assert.Equal("ActualizarSalidas(\"KNmNomin\", \"ana\")", ServidorKNmZalvonix.UltimaLlamada);
            object dataOut;
            server.BuscarPathProgramaArreglo(new object[] { "KNmNomin" }, "-p", "A", "ana", out dataOut);
            Assert.Equal("BuscarPathProgramaArreglo([\"KNmNomin\"], \"-p\", \"A\", \"ana\")", ServidorKNmZalvonix.UltimaLlamada);
            Assert.Equal(new object[] { "KNmNomin" }, (object[])dataOut);
            Assert.Equal(2, server.GenerarRMT(new object[] { "2026", "12" }));
        }

        [Fact]
        public void SesionPerdida_SeReingresaYSeReintenta()
        {
            Ingresar();
            object ownerData = null;
            int errorCount;
            server.AS_ApplyUpdates("dspSesion", new byte[] { 7 }, -1, out errorCount, ref ownerData);
            Reiniciar();
            object parametros = DBNull.Value;
            int recsOut;
            Assert.Equal(new byte[] { 7 }, server.AS_GetRecords("dspSesion", -1, out recsOut, 0, "", ref parametros, ref ownerData));
            Reiniciar();
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        }

        [Fact]
        public void SesionPerdida_ReingresoRechazadoLanzaSuError()
        {
            object[] datos = Ingresar();
            // KNmZalvonix guarda los datos de ingreso que recibió: sin clave, el nuevo servidor rechaza el reingreso.
            datos[1] = "";
            Reiniciar();
            object dataOut;
            string error;
            COMException ex = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("Usuario o clave vacíos", ex.Message);
        }

        [Fact]
        public void Errores_LleganComoCOMException()
        {
            Ingresar();
            object parametros = "p";
            object ownerData = null;
            COMException falla = Assert.Throws<COMException>(() => server.AS_Execute("dspError", "", ref parametros, ref ownerData));
            Assert.Equal("CommandText vacío en dspError", falla.Message);

            Reiniciar();
            object dataOut;
            COMException perdida = Assert.Throws<COMException>(() => server.Generic(new object[] { "x" }, out dataOut));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", perdida.Message);
        }

        [Fact]
        public void Dispose_CierraLaSesionOAbortaElCanalPerdido()
        {
            Ingresar();
            server.Dispose();
            Assert.True(SpinWait.SpinUntil(() => ServidorKNmZalvonix.UltimaLlamada == "Fin de sesión(\"ana\")", 5000));

            // The same object takes an address again after Dispose and logs in anew.
            server.Set_Appserver("localhost", puerto);
            Ingresar();
            Reiniciar();
            object dataOut;
            Assert.Throws<COMException>(() => server.Generic(new object[] { "x" }, out dataOut));
            // Dispose after a lost session must not throw; the fixture's Dispose then disposes the
            // object once more.
            server.Dispose();
        }
    }
}
