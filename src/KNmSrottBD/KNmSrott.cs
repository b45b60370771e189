/*
 * Exposes a COM object that forwards each call through a channel made in Set_Appserver to a
 * session-based WCF service with matching operations, casting COM variants to object arrays on the
 * way in. Set_Appserver has to run before any other call, because every method uses that channel.
 * ProgramLogin saves its input, so on a CommunicationException several methods can rebuild the
 * channel and log in again through InicializaServer, then repeat the call once. Most failures
 * reach the COM caller as COMException, carrying the exception type name and either its message or
 * a fixed inactivity notice. Dispose closes or aborts the channel depending on its state.
 */
using KNmSrottBD.ServiceReference;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmSrottBD
{

    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), Guid("C9A4359F-748F-447F-BBCD-F40751879634"), ProgId("KNmSrottBD.KNmSrott")]
    public class KNmSrott : IKNmSrott, IAppServer, IDisposable
    {
        #region Variables de Instancia

        /// <summary>
        /// Null until Set_Appserver runs, so a call made earlier fails with NullReferenceException,
        /// which most methods wrap as COMException; replaced on every reconnect.
        /// </summary>
        private IKNmSrottWCF com;
        /// <summary>
        /// Appended after the exception type name on timeouts and on some connection failures; the
        /// text tells the user that the idle time ran out and to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// g_data_in holds the last login input for InicializaServer to resend; g_data_out and
        /// g_Txterror only receive the outputs of that resent login.
        /// </summary>
        object g_data_in, g_data_out;
        string g_Txterror, g_server, g_service;



        #region Appserver

        /// <summary>
        /// Rebuilds the channel from the saved server and service names, then repeats the login
        /// with the saved input, which is null if ProgramLogin never ran. A result of 1 is treated
        /// as a failed login and thrown with the returned error text, so the caller's retry never
        /// runs. A connection failure inside this login returns 0 from ProgramLogin instead of
        /// throwing, so the retry still goes ahead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(this.g_server, this.g_service);
            int result = this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror);
            if (result == 1)
            {
                throw new COMException(this.g_Txterror);
            }
        }

        #endregion Appserver

        /// <summary>
        /// A null result becomes DBNull.Value, so the COM caller receives a database null instead
        /// of an empty variant. On a connection failure the call is repeated once after
        /// reconnecting; on a timeout the session is rebuilt but the call is not repeated.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (FaultException ex)
            {
                // A service fault keeps only its message, without the type name that the other
                // cases add.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // If this repeated call fails, its exception leaves the catch block as it is and
                // is not wrapped in COMException.
                this.InicializaServer();
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (TimeoutException ex)
            {
                this.InicializaServer();
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Normalizes the COM arguments first: a null command becomes an empty string, and Params
        /// is passed as is when it is already an object[], otherwise it is wrapped in a one-element
        /// array. For example, DBNull becomes "" and then {""}, and the integer 5 becomes {5}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] array;
            if (Params is object[] && !(Params is DBNull))
            {
                array = (object[])Params;
            }
            else
            {
                array = new object[]
                {
                    Params
                };
            }
            try
            {
                object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
                // Params is reset to an empty string after the call, so the array the service
                // returns by ref is never handed back to the caller.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // Unlike the other provider calls, a timeout here also reconnects and repeats the
                // request once.
                this.InicializaServer();
                object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// DBNull is replaced by {""}; any other value is cast outside the try block, so a value
        /// that is not an array reaches the caller as InvalidCastException rather than as
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] array;
            if (!(Data is DBNull))
            {
                array = (object[])Data;
            }
            else
            {
                array = new object[]
                {
                    ""
                };
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, array);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, array);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Only a connection failure is retried here; a timeout is reported at once, and
        /// AS_GetParams and AS_RowRequest below do the same.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other provider calls, a connection failure is not retried here; it is
        /// reported with its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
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
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public KNmSrott()
        {
        }

        /// <summary>
        /// Saves the names so InicializaServer can rebuild the connection, then creates a new
        /// channel from them.
        /// </summary>
        public void Set_Appserver(string server, string service)
        {
            this.g_server = server;
            this.g_service = service;
            this.com = new KactusDiscovery.ServiceWrapper<IKNmSrottWCF>(server, service).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted, because closing it would throw; any other state gets a
        /// normal close. The cast assumes the channel also implements IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com!=null)
            {
                if (((IClientChannel)com).State== CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion

        /// <summary>
        /// Saves the input before the call so that a later reconnect repeats this same login. A
        /// connection failure or a timeout does not throw: the method returns 0, puts the integer 0
        /// in p_data_out and the exception message in p_txtError, so the failure shows only in the
        /// error text.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // Any input that is not an array throws InvalidCastException, which the last catch
                // turns into COMException.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int result = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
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

        /// <summary>
        /// DBNull is sent as {""}; any other value is cast before the try block, so a wrong type
        /// escapes as InvalidCastException. Connection failures and timeouts are not retried, and
        /// both report the inactivity notice.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] array;
            if (pDataIN is DBNull)
            {
                array = new object[]
                {
                    ""
                };
            }
            else
            {
                array = (object[])pDataIN;
            }
            try
            {
                object[] array2;
                int result = this.com.Generic(array, out array2);
                pDataOUT = array2;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method and the four after it never reconnect, and their messages put two spaces
        /// between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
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
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike Generic, this method does not convert DBNull, so a DBNull fails the cast inside
        /// the try and arrives as a COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] array = (object[])pArrPrograma;
                object[] array2;
                this.com.BuscarPathProgramaArreglo(array, pStParams, pStTipUsua, pStCodUsua, out array2);
                pDataOUT = array2;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer unchanged; input is handled as in
        /// BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] array = (object[])pDataIN;
                int result = this.com.GenerarRMT(array);
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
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
                object[] array = (object[])pDataIN;
                this.com.AsignaEmpresa(array);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    
        /// <summary>
        /// A connection failure triggers a reconnect and one repeat of the call. A timeout
        /// reconnects and then throws the inactivity notice, so the caller has to send the request
        /// again.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] array2;
            try
            {
                object[] array = (object[])pDataIN;
                int result = this.com.EjecutarSQL(array, out array2, out pStError);
                pDataOUT = array2;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The input is cast again here because the variable from the try block is out of
                // scope in the catch.
                object[] array = (object[])pDataIN;
                int result = this.com.EjecutarSQL(array, out array2, out pStError);
                pDataOUT = array2;
                return result;
            }
            catch (TimeoutException ex)
            {
                this.InicializaServer();
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    }
}
