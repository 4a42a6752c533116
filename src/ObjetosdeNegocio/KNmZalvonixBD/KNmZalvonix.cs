/*
 * Exposes a remote WCF service to COM clients: KNmZalvonix implements the COM interface
 * IKNmZalvonix and Midas.IAppServer. Each method turns COM variants into object arrays, forwards
 * the call to the channel held in com, and converts WCF errors into COMException. Callers must
 * call Set_Appserver first and then ProgramLogin. Those two calls store the server, port and login
 * data that InicializaServer replays to rebuild the channel and log in again. Some methods
 * reconnect and retry once after a communication or timeout error, while the others only report
 * it. Dispose closes or aborts the channel depending on its state.
 */
using System;
using System.Runtime.InteropServices;

using Serv = KNmZalvonixBD.ServiceReference;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmZalvonixBD
{
    /// <summary>
    /// The fixed GUID is the COM identity of this interface that registered clients bind to.
    /// </summary>
    [Guid("AEFF80D3-9031-4D6D-945F-47A4F0908713")]
    [ComVisible(true)]
    public interface IKNmZalvonix
    {
        #region METODOS

        /// <summary>
        /// Builds the channel that every other member uses, so it has to be called before any of
        /// them.
        /// </summary>
        [ComVisible(true)]
        void Set_Appserver(String servidor, String puerto); 
        /// <summary>
        /// Returns the service's login result; InicializaServer treats a result of 1 as a failed
        /// login and raises the returned error text as a COMException.
        /// </summary>
        [ComVisible(true)]
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        /// <summary>
        /// A DBNull input is sent to the service as a one-element array holding an empty string.
        /// </summary>
        [ComVisible(true)]
        int Generic(object pDataIN, out object pDataOUT);
        [ComVisible(true)]
        DateTime BuscarFechaServidor();
        [ComVisible(true)]
        void ActualizarSalidas(string pStCodProg);
        [ComVisible(true)]
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,out object pDataOUT);
        [ComVisible(true)]
        int GenerarRMT(object pDataIN);
        [ComVisible(true)]
        void AsignaEmpresa(object pDataIN);
        [ComVisible(true)]
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        #endregion
    }

    /// <summary>
    /// AutoDual generates a class interface, so COM clients can call the public members directly,
    /// including the IAppServer ones. The ProgId is the name used to create the object.
    /// </summary>
    [Guid("0EF73DA1-85C1-45A3-B542-72C3576ECD1A")]
    [ProgId("KNmZalvonixBD.KNmZalvonix")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KNmZalvonix : IKNmZalvonix, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel to the remote service. It is null until Set_Appserver runs and is replaced
        /// by each reconnect in InicializaServer.
        /// </summary>
        Serv.IKNmZalvonixWCF com;
        /// <summary>
        /// The text says the inactivity time was exceeded and asks the user to log in again. It is
        /// appended to the exception type name when a connection loss or timeout is reported rather
        /// than retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last login input, saved by ProgramLogin so that InicializaServer can log in again with
        /// the same data.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Output of the replayed login; only g_Txterror is read afterwards, as the COMException
        /// message when the relogin returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Server and port saved by Set_Appserver, read back by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        string g_servidor;
        string g_puerto;

        /// <summary>
        /// COM activation by ProgId needs a public parameterless constructor; the channel is
        /// created later by Set_Appserver.
        /// </summary>
        public KNmZalvonix()
        {
        }

        /// <summary>
        /// Depends on Set_Appserver and ProgramLogin having run before, since it reuses their saved
        /// values. If the relogin meets a connection or timeout error, ProgramLogin returns 0
        /// instead of throwing, so this method returns normally and the caller's retry runs on the
        /// new channel.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(String servidor, String puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            // Replaces whatever channel com held, so every later call, retries included, goes
            // through this one.
            com = new ServiceWrapper<Serv.IKNmZalvonixWCF>(servidor, puerto).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IAppServer
        /// <summary>
        /// A null result from the service is returned as DBNull.Value, so COM callers receive a
        /// Null variant.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnValue == null)
                    return System.DBNull.Value;
                return returnValue;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so faults sent by the
                // service land here and are reported without reconnecting. This clause has to stay
                // before the CommunicationException one.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // On connection loss it reconnects and repeats the call once. An exception from
                // InicializaServer or from the repeated call leaves the method unwrapped, because
                // the later catch clauses do not cover code inside a catch block.
                InicializaServer();
                object returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnValue == null)
                    return System.DBNull.Value;
                return returnValue;
            }
            catch (TimeoutException ex)
            {
                // A timeout gets the same single reconnect and retry.
                InicializaServer();
                object returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnValue == null)
                    return System.DBNull.Value;
                return returnValue;
            }
            catch (Exception ex)
            {
                // The full type name is prefixed with no separator, so
                // System.InvalidOperationException is followed directly by the message text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command from the COM side is sent to the service as an empty string.
            if (CommandText == null)
                CommandText = "";
            // A DBNull parameter set becomes an empty string, which the next step wraps as a
            // one-element array.
            if (Params is DBNull)
                Params = "";
            
            object[] par;
            // The contract takes object[], so an array is passed as is and any other value is
            // wrapped. For example, Params = 5 gives par = {5}, and DBNull gives an array holding
            // one empty string.
            if (Params is object[] && (!(Params is DBNull))) par = (object[])Params;
            else {
                par = new object[1];
                par[0] = Params;
            }

            try
            {
                object returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref par, ref OwnerData);
                // Params goes back to the caller as an empty string, not as the array the service
                // may have updated through par.
                Params = "";
                return returnValue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref par, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref par, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] par;
            // Any Data that is not DBNull must already be an object array. The cast sits outside
            // the try, so an InvalidCastException reaches the caller unwrapped.
            if (!(Data is DBNull))
                par = (object[]) Data;
            else
            {
                par = new object[1];
                par[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, par);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Only connection loss reconnects here; a timeout is reported with the inactivity
                // message instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, par);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Same error pattern as AS_DataRequest: one reconnect and retry on connection loss, and
        /// the inactivity message on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// OwnerData is passed by reference to the service, so its returned value reaches the COM
        /// caller, including on the retried call.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Row is passed through without conversion, unlike Data in AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Unlike the other IAppServer members, this one never reconnects. A connection loss is
        /// reported with the WCF message, and a timeout with the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region IKNmZalvonix Members

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so InicializaServer can replay exactly the input the
                // caller gave.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last catch turns into a
                // COMException.
                object[] aPDataIN = (object[])p_data_in;
                object[] aPDataOUT;
                int result = com.ProgramLogin(aPDataIN, out aPDataOUT, out p_txtError);
                p_data_out = aPDataOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection or timeout errors are returned rather than thrown. The caller sees
                // result 0, p_data_out as the boxed integer 0, and the WCF message in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] aPDataIN;
            // A DBNull input is sent as an array holding one empty string. Any other value is cast
            // outside the try, so a non-array input escapes as an unwrapped InvalidCastException.
            if (pDataIN is DBNull)
            {
                aPDataIN = new object[1];
                aPDataIN[0] = "";
            }
            else
                aPDataIN = (object[])pDataIN;
            try
            {
                object[] aPDataOUT;
                int result = com.Generic(aPDataIN, out aPDataOUT);
                pDataOUT = aPDataOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic never reconnects; both connection loss and timeout report the type name
                // followed by the inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method and the ones after it, down to AsignaEmpresa, never reconnect. Their
        /// messages put two spaces between the exception type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument becomes a COMException that
                // names InvalidCastException.
                object[] arrprocesos = (object[])pArrPrograma;
                object[] aPDataOUT;
                com.BuscarPathProgramaArreglo(arrprocesos, pStParams, pStTipUsua, pStCodUsua, out aPDataOUT);
                pDataOUT = aPDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer result is returned unchanged to the COM caller.
                object[] aPDataIN = (object[])pDataIN;
                return com.GenerarRMT(aPDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // A non-array input is reported through the last catch, with the exception type
                // name and two spaces before the message.
                object[] aPDataIN = (object[])pDataIN;
                com.AsignaEmpresa(aPDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] aPDataIN = (object[])pDataIN;
                object[] aPDataOUT;
                // pStError comes straight from the service; this method adds nothing to it.
                int result = com.EjecutarSQL(aPDataIN, out aPDataOUT, out pStError);
                pDataOUT = aPDataOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects and repeats once. The input is cast again because aPDataIN from the
                // try block is out of scope here.
                InicializaServer();
                object[] aPDataIN = (object[])pDataIN;
                object[] aPDataOUT;
                int result = com.EjecutarSQL(aPDataIN, out aPDataOUT, out pStError);
                pDataOUT = aPDataOUT;
                return result;
            }
            catch (TimeoutException ex)
            {
                // A timeout gets the same reconnect and single retry as a connection loss.
                InicializaServer();
                object[] aPDataIN = (object[])pDataIN;
                object[] aPDataOUT;
                int result = com.EjecutarSQL(aPDataIN, out aPDataOUT, out pStError);
                pDataOUT = aPDataOUT;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Does nothing if Set_Appserver was never called, since com is then null.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted and any
                // other is closed. The cast assumes the object from ServiceWrapper also implements
                // IClientChannel, as WCF channel proxies do.
                if (((System.ServiceModel.IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else ((System.ServiceModel.IClientChannel)com).Close();
            }
        }
        #endregion
    }
}
