/*
 * Exposes a WCF application-server client to COM callers. Set_Appserver builds the channel, and
 * ProgramLogin stores its input so that InicializaServer can rebuild the channel and replay the
 * login. Each forwarding method converts COM variants (DBNull, single values, variant arrays) into
 * the object[] arguments the contract expects, then calls the channel. Most failures are rethrown
 * as COMException. Some methods retry once on a fresh channel after a communication failure, while
 * others only report it. Dispose then closes or aborts the last channel.
 */
using System;
using KactusDiscovery;

namespace AppServerBridge
{
    /// <summary>
    /// AutoDual builds a dual class interface from the public members, so the AS_ provider methods,
    /// which IAppServerComBridge does not declare, still reach COM clients through the ProgId
    /// below.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [global::System.Runtime.InteropServices.Guid("73375F5D-D633-468E-A502-770CAF009FF3")]
    [global::System.Runtime.InteropServices.ProgId("TorriVan.RalviLio")]
    public class AppServerComBridge : IAppServerComBridge, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. Every forwarding call dereferences it, so a call made
        /// earlier ends as a NullReferenceException inside the try, which the catch-all wraps into
        /// a COMException.
        /// </summary>
        ServiceReference.IAppServerWcf com;

        /// <summary>
        /// Appended to the exception type name when a timeout or communication failure is reported,
        /// so the COM user reads a fixed "session expired, log in again" text instead of the
        /// transport message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Last payload given to ProgramLogin; InicializaServer replays it after a reconnect.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output of a replayed login; only g_Txterror is read, as the exception text
        /// when the replay reports 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Stored by Set_Appserver so InicializaServer can rebuild the same endpoint.
        /// </summary>
        string g_host;
        private string g_port;
        
        public AppServerComBridge()
        {
        }
        
        /// <summary>
        /// Must run after at least one Set_Appserver call, because it reuses the stored host and
        /// port. Through ProgramLogin, a replay that hits a communication failure or a timeout
        /// returns 0 without throwing, so the caller's retry still proceeds on the new channel.
        /// </summary>
        void InicializaServer()
        {
            //Vuelve a Inicializar
            Set_Appserver(g_host, g_port);
            // Only a result of 1 counts as a failed login; 0 or any other value lets the retry
            // continue.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            object Resultado = null;

            try
            {
                Resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as Null rather
                // than Empty.
                return Resultado == null ? DBNull.Value : Resultado;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Exactly one retry. An exception from InicializaServer or from the second call
                // escapes this catch block unwrapped, because sibling catch clauses do not handle
                // exceptions thrown inside a catch.
                InicializaServer();

                Resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return Resultado == null ? DBNull.Value : Resultado;
            }
            catch (System.TimeoutException e)
            {
                // The server may still commit the delta after the client gives up, so the channel
                // is rebuilt but the delta is not sent again.
                InicializaServer();

                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // The type name is prefixed with no separator. For example, an ArgumentException
                // with message "x" is reported as "System.ArgumentExceptionx".
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count,
            out int RecsOut, int Options, string CommandText,
            ref object Params, ref object OwnerData)
        {
            object Resultado = null;

            // The contract receives "" rather than null for a missing command text.
            if (CommandText == null)
                CommandText = "";
            // DBNull becomes "", which the next step wraps, so the server receives new object[] {
            // "" }.
            if (Params is DBNull)
                Params = "";

            object[] arr;

            // A variant array is passed through as is. Any other single value is wrapped into a
            // one-element array, so the contract always gets object[].
            if (Params is object[])
            {
                arr = (object[])Params;
            }
            else
            {
                arr = new object[1];
                arr[0] = Params;
            }

            try
            {
                
                Resultado = com.AS_GetRecords(ProviderName, Count,
                    out RecsOut, Options, CommandText,
                    ref arr, ref OwnerData);

                // The caller's Params is overwritten with "", so whatever the server writes back
                // into arr never reaches the COM client.
                Params = "";

                return Resultado;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                Resultado = com.AS_GetRecords(ProviderName, Count,
                    out RecsOut, Options, CommandText,
                    ref arr, ref OwnerData);

                Params = "";

                return Resultado;
            }
            catch (System.TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and reads again, since
                // repeating a read sends no changes.
                InicializaServer();

                Resultado = com.AS_GetRecords(ProviderName, Count,
                    out RecsOut, Options, CommandText,
                    ref arr, ref OwnerData);

                Params = "";

                return Resultado;
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] arr;
            // Only DBNull is replaced. Any other value must already be object[], and because this
            // cast sits outside the try, a wrong type reaches the caller as InvalidCastException
            // rather than COMException.
            if (!(Data is DBNull))
            {
                arr = (object[])Data;
            }
            else
            {
                arr = new object[1];
                arr[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arr);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                // The request is resent once on the rebuilt channel. A timeout, by contrast, is
                // reported without reconnecting.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, arr);
            }
            catch (System.TimeoutException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {

            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                // Same single reconnect-and-retry pattern as AS_DataRequest; only a communication
                // failure triggers it.
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
            
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                // OwnerData is passed by ref again on the retry. If the failed attempt changed it
                // locally, the retry sends that value.
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
            
        }

        public object AS_RowRequest(string ProviderName,
            Object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                // One retry after reconnect; timeouts are reported with the fixed message and no
                // reconnect.
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
           
        }

        public void AS_Execute(string ProviderName, string CommandText,
                                                ref object Params, ref object OwnerData)
        {
            try
            {
                // No retry at all here: a communication failure is rethrown with its own message,
                // while a timeout gets the fixed message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Stores the endpoint arguments for later reconnects and replaces the channel; the
        /// previous channel, often faulted, is aborted here.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            // Each call creates a new ServiceWrapper and keeps only its Channel. The old channel
            // was aborted just above, so no reference to it remains.
            com = new ServiceWrapper<ServiceReference.IAppServerWcf>(host, port).Channel;
        }
        
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even a payload whose login fails or
                // throws is the one replayed later.
                g_data_in = p_data_in;
                // A payload that is not object[] throws InvalidCastException here, and the final
                // catch turns it into a COMException.
                object[] objAEnviarData = (object[])p_data_in;
                object[] objARecibirData;
                int Resultado = com.ProgramLogin(objAEnviarData, out objARecibirData, out p_txtError);
                p_data_out = objARecibirData;
                return Resultado;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Communication failures and timeouts are not thrown. They return 0 with
                // p_data_out set to the integer 0 and the transport message as error text.
                // InicializaServer depends on this, since it treats only 1 as failure.
                p_data_out = 0;
                p_txtError =  e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objAEnviarData;
            // DBNull becomes new object[] { "" }. Any other value is cast outside the try, so a
            // non-array value throws InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            {
                objAEnviarData = new object[1];
                objAEnviarData[0] = "";
            }
            else
            {
                objAEnviarData = (object[])pDataIN;
            }

            try
            {
                object[] objARecibirData;
                int Resultado = com.Generic(objAEnviarData, out objARecibirData);
                pDataOUT = objARecibirData;
                return Resultado;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // No reconnect: the channel stays faulted until Set_Appserver or a method with a
                // retry path calls InicializaServer.
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // From here on, messages put two spaces between the type name and the text, unlike
                // the AS_ methods.
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array argument becomes a COMException
                // through the catch-all.
                object[] objArrPrograma = (object[])pArrPrograma;
                object[] objARecibirData;
                com.BuscarPathProgramaArreglo(objArrPrograma, pStParams, pStTipUsua, pStCodUsua, out objARecibirData);
                pDataOUT = objARecibirData;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // A single failure of any kind is reported at once; neither GenerarRMT nor
                // AsignaEmpresa retries or reconnects.
                object[] objAEnviarData = (object[])pDataIN;
                return com.GenerarRMT(objAEnviarData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] objAEnviarData = (object[])pDataIN;
                com.AsignaEmpresa(objAEnviarData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after reconnecting when the connection drops. The statement may have partly
        /// run on the server before the connection dropped, so it can execute twice. A timeout only
        /// reconnects: the server may still complete the statement, so it is not sent again.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] objAEnviarData = (object[])pDataIN;
                object[] objARecibirData;
                int Resultado = com.EjecutarSQL(objAEnviarData, out objARecibirData, out pStError);
                pDataOUT = objARecibirData;
                return Resultado;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                // The locals declared in the try are out of scope here, so the payload is cast
                // again before the single resend.
                object[] objAEnviarData = (object[])pDataIN;
                object[] objARecibirData;
                int Resultado = com.EjecutarSQL(objAEnviarData, out objARecibirData, out pStError);
                pDataOUT = objARecibirData;
                return Resultado;
            }
            catch (System.TimeoutException e)
            {
                // After reconnecting, the timeout is still reported to the caller, so the caller
                // decides whether to resend.
                InicializaServer();

                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new global::System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        
        public void Dispose()
        {
            // Does nothing if Set_Appserver was never called.
            if (com != null) 
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted and any
                // other state is closed normally.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }

    }
}
