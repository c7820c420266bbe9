/*
 * Exposes a COM object that forwards each call, including the provider-style AS_ calls, over one
 * session-based WCF channel and reports most failures as COMException. Set_Appserver must run
 * first, since it builds the channel every operation uses; ProgramLogin then records the login
 * data. On a dropped connection several operations call InicializaServer, which rebuilds the
 * channel from the stored server, port and login data, logs in again and repeats the call once.
 * Incoming COM values are cast to object[], with DBNull often replaced by a one-element array
 * holding an empty string; Dispose closes or aborts the channel.
 */
using KactusDiscovery;
using KNmTucacBD.ServiceReference;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmTucacBD
{
	/// <summary>
	/// AutoDual publishes the class's public members, the AS_ provider calls included, to both
	/// early- and late-bound COM clients under this ProgId and class GUID, so changing either
	/// breaks registered clients.
	/// </summary>
	[ComVisible(true)]
	[Guid("DCC6BD28-CACD-47F4-901F-B2967987FCB7")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ProgId("KNmTucacBD.KNmTucac")]
    
    public class KNmTucac : IKNmTucac, IAppServer, IDisposable
	{
        /// <summary>
        /// Session channel to the service, replaced by Set_Appserver and by reconnects; while it is
        /// null every operation fails inside its try block and surfaces as a COMException.
        /// </summary>
        IKNmTucacWCF com;

        /// <summary>
        /// Login data kept from the latest ProgramLogin call so InicializaServer can repeat the
        /// login; g_data_out and g_Txterror only hold the results of that repeated login.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Server and port from the latest Set_Appserver call, which a reconnect feeds back into
        /// Set_Appserver.
        /// </summary>
        string g_servidor, g_puerto;

        /// <summary>
        /// Fixed inactivity notice appended after the exception type name when a timeout, or in
        /// some operations a dropped connection, is reported to the caller instead of retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KNmTucac()
        {
        }

        /// <summary>
        /// Reconnects by rebuilding the channel from g_servidor and g_puerto and repeating the last
        /// login with g_data_in, so it relies on Set_Appserver and ProgramLogin having run before;
        /// a retrying operation calls it and then repeats its own request on the new channel.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // A result of 1 counts as failure; ProgramLogin also returns 1, with the exception
            // text in g_Txterror, when the re-login drops or times out, so that text becomes the
            // COMException message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror)==1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // Each call creates a new channel and replaces the old one, which it aborts. The
            // contract requires a session, so any earlier login does not carry over to the new
            // channel.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKNmTucacWCF>(pStServidor, pStPuerto).Channel;            
        }

        /// <summary>
        /// Sends a change delta for the named provider and returns the service's result; ErrorCount
        /// and OwnerData are filled from the reply.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object varResult;
            // FaultException derives from CommunicationException, so its handler has to stay first
            // or service faults would trigger a reconnect; TimeoutException is separate and gets
            // its own handler.
            try
            {
                varResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null reply is turned into DBNull.Value so COM clients receive a null variant
                // rather than an empty one.
                if (varResult == null)
                    return DBNull.Value;
                else
                    return varResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A dropped connection triggers one reconnect, re-login and retry. A
                // second failure inside this handler is not caught here and reaches the COM caller
                // unchanged.
                InicializaServer();
                varResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (varResult == null)
                    return DBNull.Value;
                else
                    return varResult;
            }
            catch (TimeoutException ex2)
            {
                // The service may have applied the delta already, so it is not resent.
                throw new COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Other errors are reported as the exception type name run straight into its
                // message, with no separator, unlike the later operations that insert two spaces.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Requests records from the named provider, passing Count, Options and CommandText
        /// through; unlike most operations here, both a dropped connection and a timeout lead to
        /// one reconnect and retry.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // Before sending, a null CommandText becomes an empty string and DBNull Params becomes
            // an empty string that the next step wraps; for example DBNull gives varParams = [""],
            // a single value 5 gives [5], and an object[] is sent as is.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] varParams;
            object varResult;
            if ((Params is object[]) && !(Params is DBNull))
            {
                varParams = ((object[])(Params));
            }
            else
            {
                varParams = new object[1];
                varParams[0] = Params;
            }
            try
            {
                varResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref varParams, ref OwnerData);
                // The caller's Params is reset to an empty string after the call; values the
                // service writes back into varParams are not copied to it.
                Params = "";
                return varResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                varResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref varParams, ref OwnerData);
                Params = "";
                return varResult;
            }
            catch (TimeoutException)
            {
                // A timeout is retried here too, after a fresh reconnect and login, whereas
                // AS_ApplyUpdates reports it.
                InicializaServer();
                varResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref varParams, ref OwnerData);
                Params = "";
                return varResult;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards Data for the named provider; a non-DBNull value must be an object[], and that
        /// cast runs before the try, so a mismatch leaves as a plain InvalidCastException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] varData;
            // DBNull becomes a one-element array holding an empty string, as Generic and
            // AS_GetRecords also do.
            if (!(Data is DBNull))
            {
                varData = ((object[])(Data));
            }
            else
            {
                varData = new object[1];
                varData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, varData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, varData);
            }
            catch (TimeoutException ex2)
            {
                throw new COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Lists the service's provider names; a dropped connection is retried once after
        /// reconnecting.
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
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex2)
            {
                throw new COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Fetches the named provider's parameters; OwnerData travels both ways and a dropped
        /// connection is retried once.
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
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex2)
            {
                throw new COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Forwards a row request with its RequestType; a dropped connection is retried once after
        /// reconnecting.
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
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex2)
            {
                throw new COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Unlike the other provider calls, a dropped connection is not retried: it is reported
        /// with only its own message, and a timeout with the inactivity notice.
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
            catch (TimeoutException ex2)
            {
                throw new COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        

        /// <summary>
        /// Logs in on the current channel and returns the service's code; on a dropped connection
        /// or timeout it returns 1 with p_data_out set to 0 and the exception text instead of
        /// throwing, which is what InicializaServer checks.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] l_data_in;
            try
            {
                // Stored before the cast and the call, so a later reconnect repeats this login
                // even if it fails now.
                g_data_in = p_data_in;
                // A value that is not an object[] throws InvalidCastException, which the general
                // handler rethrows as a COMException.
                l_data_in = ((object[])(p_data_in));
                object[] l_data_out;
                int l_out = com.ProgramLogin(l_data_in, out l_data_out, out p_txtError);
                p_data_out = l_data_out;
                return l_out;
            }
            catch (FaultException ex)
            { throw new COMException(ex.Message); }
            catch(CommunicationException ex)
            { p_data_out = 0; p_txtError = ex.Message; return 1; }
            catch (TimeoutException ex2)
            {
                p_data_out = 0; p_txtError = ex2.Message; return 1;
            }
            catch (Exception ex)
            { throw new COMException(ex.Message); }
        }

        /// <summary>
        /// Forwards an argument array to the service's Generic operation and returns its code;
        /// DBNull input becomes [""], and no failure is retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] l_pDataIN;
            if (pDataIN is DBNull)
            {
                l_pDataIN = new object[1];
                l_pDataIN[0] = "";
            }
            else
            {
                // This cast runs before the try, so a non-array value escapes as a plain
                // InvalidCastException.
                l_pDataIN = (object[])(pDataIN);
            }
            try
            {
                object[] l_data_out;
                int l_out = com.Generic(l_pDataIN, out l_data_out);
                pDataOUT = l_data_out;
                return l_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            { throw new COMException(ex.GetType().FullName + Message); }
            catch (TimeoutException ex2)
            {
                throw new COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the DateTime from the service's BuscarFechaServidor; failures are not retried,
        /// and messages join the type name and text with two spaces.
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
            catch (TimeoutException ex2)
            {
                throw new COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the program code to the service; a dropped connection is reported with the
        /// inactivity notice rather than retried.
        /// </summary>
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
            catch (TimeoutException ex2)
            {
                throw new COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]; the cast is inside the try, so a mismatch arrives as a
        /// COMException naming InvalidCastException. The service's output array is returned through
        /// pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arPrograma = (object[])pArrPrograma;
                object[] l_pDataOUT;
                com.BuscarPathProgramaArreglo(arPrograma, pStParams, pStTipUsua, pStCodUsua, out l_pDataOUT);
                pDataOUT = l_pDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex2)
            {
                throw new COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Casts the input to object[] and returns the service's integer result; nothing is
        /// retried.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arDataIn = (object[])pDataIN;
                return com.GenerarRMT(arDataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex2)
            {
                throw new COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Casts the input to object[] and sends it with no result; errors are reported the same
        /// way as in GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arDataIn = (object[])pDataIN;
                com.AsignaEmpresa(arDataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex2)
            {
                throw new COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends pDataIN to the service and returns its code, output array and error text; both a
        /// dropped connection and a timeout trigger one reconnect and retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] l_pDataIN;
            object[] l_pDataOUT;
            try
            {
                l_pDataIN = (object[])pDataIN;
                int res = com.EjecutarSQL(l_pDataIN, out l_pDataOUT, out pStError);
                pDataOUT = l_pDataOUT;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because the try's local is not definitely assigned inside a
                // handler; a cast failure in the try is an InvalidCastException, so it reaches the
                // general handler, not this one.
                l_pDataIN = (object[])pDataIN;
                int res = com.EjecutarSQL(l_pDataIN, out l_pDataOUT, out pStError);
                pDataOUT = l_pDataOUT;
                return res;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                l_pDataIN = (object[])pDataIN;
                int res = com.EjecutarSQL(l_pDataIN, out l_pDataOUT, out pStError);
                pDataOUT = l_pDataOUT;
                return res;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Asks the service to run the function named by pStMetodo with the argument array and
        /// returns its code, output array and error text; failures are not retried.
        /// </summary>
        public int ExecRemoteFunction(string pStMetodo, object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arDataIn = (object[])pDataIn;
                object[] arDataOut;
                int l_out = com.ExecRemoteFunction(pStMetodo, arDataIn, out arDataOut, out pStError);
                pDataOut = arDataOut;
                return l_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex2)
            {
                throw new COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Releases the channel; a faulted channel is aborted directly because Close on a faulted
        /// WCF channel throws.
        /// </summary>
        public void Dispose()
        {
            if(com != null)
            {
                if(((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    // Close can still fail on a timeout or a dropped connection; Abort then
                    // releases the channel.
                    try
                    { ((IClientChannel)com).Close(); }
                    catch (CommunicationException)
                    { ((IClientChannel)com).Abort(); }
                    catch (TimeoutException)
                    { ((IClientChannel)com).Abort(); }
                }
            }
        }
    }
}
