/*
 * Makes a sessionful WCF service callable from COM: each public method casts its variant-style
 * arguments to the object arrays the contract expects, forwards the call over the channel in com
 * and converts exceptions to COMException. Set_Appserver must run first, since it builds that
 * channel, and ProgramLogin saves the login data that later reconnects replay. On a
 * CommunicationException, the AS_ methods other than AS_Execute, plus EjecutarSQL and Progreso,
 * call InicializaServer to rebuild the channel, log in again and retry once. The remaining methods
 * report the failure instead, as a COMException with the expired-session text or as a zero result
 * with the message in the error output.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPsateBD
{
    [Guid("052E6BEB-216B-4D7E-A31A-9A8654541B70")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KNmPsateBD.KNmPsate")]
    public class KNmPsate : IKNmPsate, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Spanish text saying the inactivity time was exceeded and asking the user to sign in
        /// again; callers append it straight after the exception's full type name, some with two
        /// spaces between.
        /// </summary>
        const string ExpiredSessionMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Replaced by Set_Appserver on every reconnect, which aborts the old channel first.
        /// </summary>
        KNmPsateBD.ServiceReference.IKNmPsateWCF com;

        /// <summary>
        /// g_data_in, g_address and g_serviceName hold the last login data and server settings so
        /// that InicializaServer can rebuild the session after a dropped connection.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror only receive the outputs of the login that InicializaServer
        /// replays; g_Txterror becomes the message of the COMException thrown when that login
        /// returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        private string g_address;
        private string g_serviceName;

        /// <summary>
        /// Retries once after reconnecting on a broken connection. A timeout is reported as an
        /// expired session instead, because the service may already have applied the delta. An
        /// exception thrown by the retry is outside the try, so it reaches the caller unconverted.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) //Executes a dataset update transaction 
        {
            object lvarResult;
            try
            {
                lvarResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant, so the COM client gets a null value rather than an empty one.
                return lvarResult == null ? System.DBNull.Value : lvarResult;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // Service faults are passed on with their message alone. This catch must stay
                // above the CommunicationException one, because FaultException derives from
                // CommunicationException and C# rejects a derived catch placed after its base.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // If the replayed login returns 1, InicializaServer throws a COMException, which
                // leaves this handler before the retry.
                InicializaServer();
                lvarResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return lvarResult == null ? System.DBNull.Value : lvarResult;
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                // The type name and message are joined with no separator, e.g.
                // System.InvalidCastException followed directly by its message text.
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data) 
        {
            object[] lvar_Data;

            // Data must be DBNull or an object[]. The cast sits outside the try, so any other type
            // raises an InvalidCastException that reaches the caller without conversion to
            // COMException.
            if (!(Data is System.DBNull))
            {
                lvar_Data = (object[])(Data);
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string, because the
                // contract parameter is object[].
                lvar_Data = new object[1];
                lvar_Data[0] = "";

            }
            try
            {
                return com.AS_DataRequest(ProviderName, lvar_Data);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Retries once on the rebuilt channel; a second communication failure here is
                // outside the try and reaches the caller unconverted.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lvar_Data);
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }

        public object AS_GetProviderNames() //Returns the list of provider names valid for the session
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Same single retry as the other AS_ methods; the call takes no arguments, so
                // nothing needs rebuilding before it.
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)//Returns provider parameters an OleVariant
        {
            try
            {
                // OwnerData is passed by ref, so whatever the service writes back to it reaches
                // the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) //Returns the records from the specific provider
        {

            object[] lvar_Params;
            object lvarResult;


            if (CommandText == null) CommandText = "";

            // Params is normalized so the contract always gets an object[]: DBNull is first turned
            // into an empty string and then wrapped, giving {""}; an object[] passes unchanged;
            // any other value is wrapped alone, e.g. Params = 5 gives {5}.
            if (Params is System.DBNull) Params = "";
            if (Params is object[])
            {
                lvar_Params = (object[])Params;
            }
            else
            {
                lvar_Params = new object[1];
                lvar_Params[0] = Params;
            }

            try
            {
                lvarResult = com.AS_GetRecords(ProviderName, Count,out RecsOut, Options, CommandText, ref lvar_Params,ref OwnerData);
                // Params is reset to an empty string after the call, so the array the service
                // hands back through ref lvar_Params is not returned to the COM caller.
                Params = "";
                return lvarResult;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The retry sends the same normalized lvar_Params and CommandText as the first
                // attempt.
                lvarResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lvar_Params, ref OwnerData);
                Params = "";
                return lvarResult;
            }
            catch (System.TimeoutException)
            {
                // Unlike most methods here, a timeout also triggers a reconnect and one retry,
                // rather than the expired-session COMException.
                InicializaServer();
                lvarResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lvar_Params, ref OwnerData);
                Params = "";
                return lvarResult;
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) //Retrieves the specified row (usually an update ready list of parameters) 
        {
            try
            {
                // Row is forwarded as received, without the DBNull or array normalization done for
                // Data and Params.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)//Executes a server side “execute” statement.
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // AS_Execute never reconnects: a broken connection becomes a COMException carrying
                // only the exception's message, without the type name.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) //Procedimiento para crear la sesion del programa
        {
            try
            {
                // The login data is stored before the cast and call, so InicializaServer replays
                // it even when this first login fails.
                g_data_in = p_data_in;
                // p_data_in must be an object[]; the cast is inside the try, so another type
                // becomes a COMException carrying only the cast error's message.
                object[] p_data_in_ = (object[])p_data_in;
                object[] p_data_out_;
                int lvarResult = com.ProgramLogin(p_data_in_, out p_data_out_, out p_txtError);
                p_data_out = p_data_out_;
                return lvarResult;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commEx)
            {
                // A broken connection or timeout does not throw: the method returns 0, sets
                // p_data_out to a boxed 0 and puts the message in p_txtError. Since
                // InicializaServer only throws on 1, a reconnect whose login fails this way goes
                // on to the retry.
                p_data_out = 0;
                p_txtError = commEx.Message;
                return 0;
            }
            catch (System.TimeoutException time_out)
            {
                p_data_out = 0;
                p_txtError = time_out.Message;
                return 0;
            }
            catch (Exception error)
            {
                // Unlike the other methods, unexpected errors here are wrapped with the message
                // only, without the type name.
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lvar_DataIN;

            // DBNull is sent as {""}; anything else is cast to object[] outside the try, so a
            // wrong type escapes as an unconverted InvalidCastException.
            if (pDataIN is System.DBNull)
            {
                lvar_DataIN = new object[1];
                lvar_DataIN[0] = "";
            }
            else lvar_DataIN = (object[])(pDataIN);

            try
            {
                object[] lvar_DataOUT;
                int Result = com.Generic(lvar_DataIN, out lvar_DataOUT);
                pDataOUT = lvar_DataOUT;
                return Result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commE)
            {
                // No reconnect here: a broken connection is reported as an expired session, the
                // same as a timeout.
                throw new System.Runtime.InteropServices.COMException(commE.GetType().FullName + ExpiredSessionMessage);
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// None of the methods from here through AsignaEmpresa reconnect: broken connections and
        /// timeouts both become the expired-session COMException.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {

                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commE)
            {
                // From here on the type name and text are separated by two spaces, e.g.
                // System.TimeoutException, two spaces, then the session message.
                throw new System.Runtime.InteropServices.COMException(commE.GetType().FullName + "  " + ExpiredSessionMessage);
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + "  " + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commE)
            {
                throw new System.Runtime.InteropServices.COMException(commE.GetType().FullName + "  " + ExpiredSessionMessage);
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + "  " + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }


        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a pArrPrograma that is not an object[] surfaces
                // as a COMException naming InvalidCastException, not as a raw cast error as in
                // Generic.
                object[] lvar_pArrPrograma = (object[])pArrPrograma;
                object[] lvar_pDataOUT;
                com.BuscarPathProgramaArreglo(lvar_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out lvar_pDataOUT);
                // pDataOUT is assigned only on success; every catch here throws, so no path
                // returns without it.
                pDataOUT = lvar_pDataOUT;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commE)
            {
                throw new System.Runtime.InteropServices.COMException(commE.GetType().FullName + "  " + ExpiredSessionMessage);
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + "  " + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Same in-try cast as BuscarPathProgramaArreglo; the service's int result is
                // returned unchanged.
                object[] lvar_pDataIN = (object[])pDataIN;

                return com.GenerarRMT(lvar_pDataIN);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commE)
            {
                throw new System.Runtime.InteropServices.COMException(commE.GetType().FullName + "  " + ExpiredSessionMessage);
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + "  " + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // AsignaEmpresa returns nothing, so success is shown only by the absence of an
                // exception; failures of any kind arrive as COMException.
                object[] lvar_pDataIN = (object[])pDataIN;

                com.AsignaEmpresa(lvar_pDataIN);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commE)
            {
                throw new System.Runtime.InteropServices.COMException(commE.GetType().FullName + "  " + ExpiredSessionMessage);
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + "  " + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        /// <summary>
        /// Retries once after reconnecting on a broken connection. A timeout is reported as an
        /// expired session instead, because the service may already have run the statement. The
        /// input is cast again in the handler because the variables declared in the try block are
        /// out of scope there. An exception from the retry reaches the caller unconverted.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] lvar_pDataIN = (object[])pDataIN;
                object[] lvar_pDataOUT;



                // pStError is assigned by the service call through out; every catch either throws
                // or repeats the call, so each normal return has it set.
                int Result = com.EjecutarSQL(lvar_pDataIN, out lvar_pDataOUT, out pStError);
                pDataOUT = lvar_pDataOUT;
                return Result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // InicializaServer runs before the retry; if the replayed login returns 1, its
                // COMException is thrown from this handler and the statement is not retried.
                InicializaServer();
                object[] lvar_pDataIN = (object[])pDataIN;
                object[] lvar_pDataOUT;
                int Result = com.EjecutarSQL(lvar_pDataIN, out lvar_pDataOUT, out pStError);
                pDataOUT = lvar_pDataOUT;
                return Result;
            }
            catch (System.TimeoutException time_out)
            {
                throw new System.Runtime.InteropServices.COMException(time_out.GetType().FullName + "  " + ExpiredSessionMessage);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                // pDataIn is cast inside the try, so a non-array input surfaces as a COMException
                // naming InvalidCastException.
                object[] lvar_pDataIN = (object[])pDataIn;
                object[] lvar_pDataOUT;

                int Result = com.Procesar(lvar_pDataIN, out lvar_pDataOUT, out pStError);
                pDataOut = lvar_pDataOUT;
                return Result;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commEx)
            {
                // Like ProgramLogin, Procesar does not reconnect: a broken connection or timeout
                // returns 0, sets pDataOut to a boxed 0 and passes the message in pStError, so the
                // caller sees the failure only through the result and pStError.
                pDataOut = 0;
                pStError = commEx.Message;
                return 0;
            }
            catch (System.TimeoutException time_out)
            {
                pDataOut = 0;
                pStError = time_out.Message;
                return 0;
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
	    }

        /// <summary>
        /// Retries once after reconnecting, on both broken connections and timeouts. The input is
        /// cast again in each handler, as in EjecutarSQL.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] lvar_pDataIN = (object[])pDataIn;
                object[] lvar_pDataOUT;

                int Result = com.Progreso(lvar_pDataIN, out lvar_pDataOUT, out pStError);
                pDataOut = lvar_pDataOUT;
                return Result;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] lvar_pDataIN = (object[])pDataIn;
                object[] lvar_pDataOUT;

                int Result = com.Progreso(lvar_pDataIN, out lvar_pDataOUT, out pStError);
                pDataOut = lvar_pDataOUT;
                return Result;

            }
            catch (System.TimeoutException )
            {
                InicializaServer();
                object[] lvar_pDataIN = (object[])pDataIn;
                object[] lvar_pDataOUT;

                int Result = com.Progreso(lvar_pDataIN, out lvar_pDataOUT, out pStError);
                pDataOut = lvar_pDataOUT;
                return Result;

            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        /// <summary>
        /// Leaves com null: until Set_Appserver runs, any call hits a NullReferenceException, which
        /// each method's final catch turns into a COMException.
        /// </summary>
        public KNmPsate()
        {
        }

        private void InicializaServer()
        {
            // The channel is rebuilt before the login because the contract requires sessions and a
            // new channel starts a new one, so the saved login data must be replayed on it.
            Set_Appserver(g_address, g_serviceName);
            // Only a result of 1 aborts with the stored error text; any other value, including the
            // 0 ProgramLogin returns after a communication failure or timeout, lets the caller go
            // on to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string address, string serviceName)
        {
            // The settings are saved before the channel is built, so InicializaServer reuses them
            // even if building the new channel throws.
            g_address = address;
            g_serviceName = serviceName;
            // The old channel is aborted, not closed, so a faulted channel is dropped at once
            // without the exception Close would raise.
            if (com != null) ((System.ServiceModel.IClientChannel)com).Abort();
            // The resulting channel must implement IClientChannel, since Set_Appserver and Dispose
            // cast it to that interface.
            com = new KactusDiscovery.ServiceWrapper<KNmPsateBD.ServiceReference.IKNmPsateWCF>(address, serviceName).Channel;
        }
        
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Libera memoria 
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                // A faulted channel is aborted because Close on a faulted WCF channel throws; any
                // other state gets a graceful Close.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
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
