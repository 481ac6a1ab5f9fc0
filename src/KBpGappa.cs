/*
 * Exposes a COM object that forwards each of its service operations to a WCF channel, turning COM
 * variants into the object arrays the service contract expects. Set_Appserver builds the channel
 * from a host and port and keeps both values. ProgramLogin keeps its input so that
 * InicializaServer can later rebuild the channel and replay the login. Some methods react to a
 * CommunicationException or TimeoutException by reconnecting through InicializaServer and
 * repeating the call once; the rest turn those failures into a COMException, as they do with
 * service faults and other exceptions from the first attempt. Set_Appserver has to run before any
 * other call, because com stays null until then.
 */
using Midas;
using System;
using KBpGappaBD.ServiceReference;
using System.ServiceModel;
using KactusDiscovery;
using System.Runtime.InteropServices;

namespace KBpGappaBD
{
    /// <summary>
    /// COM clients create this class through its ProgId; ClassInterfaceType.AutoDual also publishes
    /// a dual class interface alongside IKBpGappa.
    /// </summary>
    [Guid("A0E5B510-451B-4A7D-A65B-2B6573D1F028")]
    [ProgId("KBpGappaBD.KBpGappa")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KBpGappa : IKBpGappa, IAppServer, IDisposable
    {
        /// <summary>
        /// Text appended to the exception type name when a timeout or lost connection is reported
        /// instead of retried, as in AS_DataRequest, Generic and BuscarFechaServidor.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// WCF channel proxy; null until Set_Appserver runs, and replaced on every Set_Appserver
        /// call, including the ones InicializaServer makes.
        /// </summary>
        private IKBpGappaWCF com;

        /// <summary>
        /// Input of the latest ProgramLogin call, replayed by InicializaServer; g_data_out and
        /// g_Txterror only receive the outputs of that replay.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Creates no channel. Until Set_Appserver has run, any call that reaches com fails on the
        /// null reference and comes back to the caller as a COMException.
        /// </summary>
        public KBpGappa()
        {
        }
        /// <summary>
        /// A null result is returned as DBNull.Value, so the COM caller receives a null variant
        /// rather than a null reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try                
            {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                    return result;
            } 
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }            
            catch (CommunicationException)
            {
                // The channel is rebuilt, the login is replayed and the same call is made once
                // more; an exception from this second attempt leaves the method as it is, without
                // being wrapped in a COMException.
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                    return result;
            }
            catch (TimeoutException)
            {
                // A timeout gets the same single reconnect and retry as a lost connection.
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                    return result;
            }
            catch (Exception ex)
            {
                // The type's full name is joined to the message with no separator, so an invalid
                // cast reads as "System.InvalidCastException" followed directly by its text.
                throw new COMException(ex.GetType().FullName+ ex.Message);
            }
        }        
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null command text and DBNull parameters are replaced with empty strings before the
            // call, so the service receives a string and an array.
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is System.DBNull)
            {
                Params = "";
            }

            // A value that is not already an array is wrapped as a one-element array: DBNull,
            // after the step above, becomes { "" }, and a scalar 7 becomes { 7 }; an object[] is
            // passed through unchanged.
            object[] data_in;
            if (Params is object[])
                data_in = (object[])Params;
            else
                data_in = new object[1] { Params };
            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref data_in, ref OwnerData);
                // Params is reset to an empty string for the caller, so any values the service
                // writes back into data_in are not returned.
                Params = "";
                return result;
            }            
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }            
            catch (CommunicationException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref data_in, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref data_in, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName+ ex.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data_in;
            // Data must be DBNull, which is sent as { "" }, or an object[]. This cast runs before
            // the try, so any other value reaches the caller as an InvalidCastException rather
            // than a COMException.
            if (!(Data is System.DBNull))
                data_in = (object[])Data;
            else
                data_in = new object[1] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, data_in);
            }           
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }            
            catch (CommunicationException)
            {
                // A lost connection is retried once after InicializaServer, but a timeout is not;
                // it is reported with Message instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data_in);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName+ ex.Message);
            }
        }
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
            catch (CommunicationException)
            {
                // Same single retry after a lost connection as AS_DataRequest; timeouts are
                // reported, not retried.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName+ ex.Message);
            }
        }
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
            catch (CommunicationException)
            {
                // Same single retry after a lost connection as AS_DataRequest; timeouts are
                // reported, not retried.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName+ ex.Message);
            }
        }        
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
            catch (CommunicationException)
            {
                // Same single retry after a lost connection as AS_DataRequest; timeouts are
                // reported, not retried.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName+ ex.Message);
            }
        }
        /// <summary>
        /// Unlike the other AS_ methods that can retry, this one never reconnects: a lost
        /// connection and a timeout both become a COMException, and for a lost connection that
        /// exception carries only the original message.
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
            catch (CommunicationException comException)
            {
                throw new COMException(comException.Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + Message);
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public int ProgramLogin(object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call so that InicializaServer can replay exactly this login
                // later, even when this attempt fails.
                g_data_in = p_data_in;
                // p_data_in must be an object[]; any other value makes the cast throw, and the
                // exception is rethrown as a COMException that carries only the message.
                var data_in = (object[])p_data_in;

                object[] data_out;
                var result = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return result;               
            }            
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException comException)
            {
                // Connection failures and timeouts are returned, not thrown: the result is 0,
                // p_txtError holds the exception text, and p_data_out is a boxed 0 rather than an
                // array.
                p_data_out = 0;
                p_txtError = comException.Message;
                return 0;
            }
            catch (TimeoutException timeoutException)
            {
                p_data_out = 0;
                p_txtError = timeoutException.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }           
        }    
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data_in;
            // DBNull input is sent as { "" }. Any other value that is not an array fails the cast
            // on the next line, which runs outside the try, so it is not turned into a
            // COMException.
            if(pDataIN is DBNull)
                data_in = new object[1] { "" };
            else
                data_in = (object[])pDataIN;
            
            try
            {
                object[] data_out;
                var result = com.Generic(data_in, out data_out);
                pDataOUT = data_out;
                return result;
            } 
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException comException)
            {
                // Generic never reconnects: a lost connection and a timeout both produce the type
                // name followed directly by Message.
                throw new COMException(comException.GetType().FullName + Message);
                
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName+Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName+ ex.Message);
            }
        }
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }            
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }            
            catch (CommunicationException comException)
            {
                // The type name and the text are separated by two spaces here. ActualizarSalidas,
                // BuscarPathProgramaArreglo, GenerarRMT and AsignaEmpresa follow the same pattern,
                // and none of them reconnects.
                throw new COMException(comException.GetType().FullName + "  " + Message);
                
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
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
            catch (CommunicationException comException)
            {
                throw new COMException(comException.GetType().FullName + "  " + Message);
                
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma,string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {                
                // The cast runs inside the try, so an argument that is not an array is reported as
                // a COMException naming InvalidCastException.
                object[] arrprogramaIN = (object[])pArrPrograma;
                object[] arrDataOut;
                com.BuscarPathProgramaArreglo(arrprogramaIN, pStParams, pStTipUsua, pStCodUsua, out arrDataOut);
                pDataOUT = arrDataOut;                
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException comException)
            {
                throw new COMException(comException.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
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
                // As in AsignaEmpresa, an argument that is not an array is caught by the final
                // handler and surfaces as a COMException.
                object[] arrDataIn = (object[])pDataIN;
                int li_return = com.GenerarRMT(arrDataIn);
                return li_return;
            }            
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException comException)
            {
                throw new COMException(comException.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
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
                object[] arrDataIN =(object[]) pDataIN;
                com.AsignaEmpresa(arrDataIN);
            }            
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException comException)
            {
                throw new COMException(comException.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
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
                object[] arrData_in = (object[])pDataIN;

                object[] arrData_out;
                int li_return = com.EjecutarSQL(arrData_in, out arrData_out, out pStError);
                pDataOUT = arrData_out;
                return li_return;
            }            
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // EjecutarSQL retries after both a lost connection and a timeout. InicializaServer
                // rebuilds the channel and replays the login, then the input is cast again and the
                // statement is sent once more. A failure of this retry propagates without being
                // wrapped.
                InicializaServer();
                object[] arrData_in = (object[])pDataIN;

                object[] arrData_out;
                int li_return = com.EjecutarSQL(arrData_in, out arrData_out, out pStError);
                pDataOUT = arrData_out;
                return li_return;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] arrData_in = (object[])pDataIN;

                object[] arrData_out;
                int li_return = com.EjecutarSQL(arrData_in, out arrData_out, out pStError);
                pDataOUT = arrData_out;
                return li_return;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Rebuilds the channel from the stored host and port, then replays the stored login. Only
        /// a login result of 1 stops the retry, with the service's error text as the message. When
        /// the replayed ProgramLogin meets a lost connection or timeout, it returns 0, so the
        /// caller carries on with its retry. This relies on earlier Set_Appserver and ProgramLogin
        /// calls having stored the values it reuses.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);   
            }
        }
        /// <summary>
        /// Stores host and port for later reconnects, then replaces the channel. The contract
        /// requires a session, so a new channel starts a new session, and the login has to be
        /// replayed on it, as InicializaServer does.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            this.g_host = host;
            this.g_port = port;

            // The previous channel is aborted, since after a lost connection it can't be closed.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // ServiceWrapper builds the client for the IKBpGappaWCF contract from the host and
            // port; elsewhere the class casts the resulting Channel to IClientChannel to close or
            // abort it.
            com = new KactusDiscovery.ServiceWrapper<IKBpGappaWCF>(host, port).Channel;
        }
        private void OnChannelFaulted(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted instead, and any
        /// other channel is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                var channel = (IClientChannel)this.com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }
}
