// Stand-in for the Kactus application server (the service behind IKNmZalvonixWCF), which can't be had here.
// It answers from what it receives: a login with user and password, one provider store for all sessions,
// and the other calls echoed with the session's user or company. It prints one line for each call it serves.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using KNmZalvonixBD.ServiceReference;

namespace KNmZalvonixWCF
{
    // Mono's WCF sends a FaultException's own message to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKNmZalvonix : IKNmZalvonixWCF, IDisposable
    {
        static readonly ConcurrentDictionary<string, object> proveedores = new ConcurrentDictionary<string, object>();
        public static string UltimaLlamada;
        string usuario;
        object empresa;

        public static ServiceHost Abrir(string pStPuerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKNmZalvonix), new Uri("net.tcp://localhost:" + pStPuerto + "/"));
            host.AddServiceEndpoint(typeof(IKNmZalvonixWCF), new NetTcpBinding(SecurityMode.None), "");
            host.Open();
            return host;
        }

        static string Texto(object pValor)
        {
            if (pValor == null)
                return "null";
            if (pValor is string)
                return "\"" + pValor + "\"";
            if (pValor is byte[])
                return "byte[" + ((byte[])pValor).Length + "]";
            if (pValor is object[])
                return "[" + String.Join(", ", ((object[])pValor).Select(Texto)) + "]";
            return pValor.ToString();
        }

        static void Registrar(string pStOperacion, object[] pArgs)
        {
            UltimaLlamada = pStOperacion + "(" + String.Join(", ", pArgs.Select(Texto)) + ")";
            Console.WriteLine(UltimaLlamada);
        }

        void Atender(string pStOperacion, params object[] pArgs)
        {
            Registrar(pStOperacion, pArgs);
            if (usuario == null)
                throw new FaultException("Sesión sin ingreso: " + pStOperacion);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", new object[] { pDataIN });
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length < 2 || String.IsNullOrEmpty(pDataIN[0] as string) || String.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Atender("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Atender("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object paquete;
            if (!proveedores.TryGetValue(ProviderName, out paquete))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            RecsOut = Count;
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Atender("AS_DataRequest", ProviderName, Data);
            return Texto(Data);
        }

        public object AS_GetProviderNames()
        {
            Atender("AS_GetProviderNames");
            return String.Join(";", proveedores.Keys.OrderBy(k => k));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Atender("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Atender("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Atender("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            if (String.IsNullOrEmpty(CommandText))
                throw new FaultException("CommandText vacío en " + ProviderName);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Atender("Generic", new object[] { pDataIN });
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Atender("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Atender("ActualizarSalidas", pStCodProg, usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Atender("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Atender("GenerarRMT", new object[] { pDataIN });
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Atender("AsignaEmpresa", new object[] { pDataIN });
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Atender("EjecutarSQL", new object[] { pDataIN });
            pDataOUT = null;
            if (String.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { empresa, pDataIN[0] };
            pStError = "";
            return 0;
        }

        public void Dispose()
        {
            Registrar("Fin de sesión", new object[] { usuario });
        }
    }
}
