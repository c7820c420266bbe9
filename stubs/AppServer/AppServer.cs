// Stand-in for the application server, which can't be had here: it hosts IKNmTucacWCF on
// localhost and answers each call from the call's own input, so that KNmTucac can run.
using KNmTucacBD.ServiceReference;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace AppServer
{
    /// <summary>
    /// One instance a session: it keeps the session's user and company. Provider data is shared by all sessions.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmTucacWCF
    {
        static readonly ConcurrentDictionary<string, object> gDatosProveedor = new ConcurrentDictionary<string, object>();

        string gStUsuario;
        object gEmpresa;

        /// <summary>
        /// Hosts the stand-in at net.tcp://localhost:{pPuerto}/IKNmTucacWCF and opens it.
        /// </summary>
        public static ServiceHost Abrir(int pPuerto)
        {
            var lHost = new ServiceHost(typeof(AppServer));
            lHost.AddServiceEndpoint(typeof(IKNmTucacWCF), new NetTcpBinding(SecurityMode.None), $"net.tcp://localhost:{pPuerto}/IKNmTucacWCF");
            lHost.Open();
            return lHost;
        }

        static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]));
            Console.WriteLine($"AppServer listening on net.tcp://localhost:{args[0]}/IKNmTucacWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        static string Texto(object pValor)
        {
            if (pValor is object[] lArreglo)
                return "{" + string.Join(", ", lArreglo.Select(Texto)) + "}";
            return pValor is byte[] lBytes ? BitConverter.ToString(lBytes) : Convert.ToString(pValor);
        }

        /// <summary>
        /// Prints the call's line; every operation but ProgramLogin needs a login on its session.
        /// </summary>
        void Llamada(string pStOperacion, params object[] pValores)
        {
            Console.WriteLine($"{pStOperacion} [{gStUsuario}] {string.Join(" ", pValores.Select(Texto))}");
            if (gStUsuario == null && pStOperacion != nameof(ProgramLogin))
                throw new FaultException("Sesión no iniciada");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada(nameof(ProgramLogin), (object)pDataIN);
            if (pDataIN.Length < 2 || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            gStUsuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { gStUsuario };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada(nameof(BuscarFechaServidor));
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada(nameof(AsignaEmpresa), (object)pDataIN);
            gEmpresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada(nameof(EjecutarSQL), (object)pDataIN);
            pDataOUT = new object[] { gEmpresa, pDataIN[0] };
            pStError = "";
            return pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada(nameof(Generic), (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int ExecRemoteFunction(string pStMetodo, object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Llamada(nameof(ExecRemoteFunction), pStMetodo, pDataIn);
            pDataOut = new object[] { pStMetodo };
            pStError = "";
            return pDataIn.Length;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada(nameof(GenerarRMT), (object)pDataIN);
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada(nameof(ActualizarSalidas), pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada(nameof(BuscarPathProgramaArreglo), pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(lPrograma => (object)(pStCodUsua + "/" + lPrograma)).ToArray();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada(nameof(AS_ApplyUpdates), ProviderName, Delta, MaxErrors, OwnerData);
            gDatosProveedor[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada(nameof(AS_GetRecords), ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            OwnerData = CommandText;
            return gDatosProveedor.TryGetValue(ProviderName, out var lDatos) ? lDatos : null;
        }

        public object AS_GetProviderNames()
        {
            Llamada(nameof(AS_GetProviderNames));
            return string.Join(",", gDatosProveedor.Keys);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada(nameof(AS_DataRequest), ProviderName, Data);
            return Data.Length;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada(nameof(AS_GetParams), ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada(nameof(AS_RowRequest), ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada(nameof(AS_Execute), ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }
    }
}
