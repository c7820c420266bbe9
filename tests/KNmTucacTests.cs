/*
 * Runs each KNmTucac call against AppServer hosted over net.tcp on a free loopback port. Every
 * test gets a fresh host and a fresh KNmTucac, because xUnit builds a new class instance for each
 * test and disposes it afterward. Most tests log in first as "ana", since the server faults any
 * other call on a session that has no login. ReiniciarServidor drops every server session, but
 * provider data survives in a static table. The session tests use it to check which calls KNmTucac
 * repeats after logging in again and which it reports with a message asking for a new login.
 * Assertions follow the server's answers, which echo or count each call's input.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmTucacBD.Tests
{
    /// <summary>
    /// Calls KNmTucac as a COM host does, against the stand-in application server hosted on a free localhost port.
    /// </summary>
    public class KNmTucacTests : IDisposable
    {
        /// <summary>
        /// Port found free in the constructor. ReiniciarServidor reopens the host on this same
        /// port, so KNmTucac, already pointed at it, can reconnect.
        /// </summary>
        readonly int gPuerto;
        /// <summary>
        /// Not readonly, because ReiniciarServidor replaces it with a newly opened host.
        /// </summary>
        ServiceHost gHost;
        readonly KNmTucac gServidor = new KNmTucac();

        public KNmTucacTests()
        {
            // Binding port 0 lets the OS pick a free port. The listener is stopped at once so that
            // the ServiceHost can take that port.
            var lEscucha = new TcpListener(IPAddress.Loopback, 0);
            lEscucha.Start();
            gPuerto = ((IPEndPoint)lEscucha.LocalEndpoint).Port;
            lEscucha.Stop();
            gHost = AppServer.AppServer.Abrir(gPuerto);
            gServidor.Set_Appserver("localhost", gPuerto.ToString());
        }

        public void Dispose()
        {
            // Abort does not wait for open sessions to end as Close does, so a channel KNmTucac
            // left open cannot hold up teardown.
            gHost.Abort();
        }

        int Login(string pStClave, out object pDataOUT, out string pStError)
        {
            // The user is always "ana". ProgramLogin_ReturnsZeroAndTheUser expects it echoed back
            // by the server.
            return gServidor.ProgramLogin(new object[] { "ana", pStClave }, out pDataOUT, out pStError);
        }

        void Login()
        {
            Assert.Equal(0, Login("clave", out _, out _));
        }

        /// <summary>
        /// Closes the stand-in's host and opens it again on the same port: every session is lost.
        /// </summary>
        void ReiniciarServidor()
        {
            // Closing ends every per-session AppServer instance. Each new session starts with no
            // user, so every call but ProgramLogin faults until a login. The static provider table
            // keeps its data.
            gHost.Close();
            gHost = AppServer.AppServer.Abrir(gPuerto);
        }

        [Fact]
        public void ProgramLogin_ReturnsZeroAndTheUser()
        {
            Assert.Equal(0, Login("clave", out object lDataOut, out _));
            // The server answers a good login with a one-element array holding the user name.
            Assert.Equal(new object[] { "ana" }, (object[])lDataOut);
        }

        [Fact]
        public void ProgramLogin_RefusesAnEmptyPasswordAndANonArrayInput()
        {
            // The server refuses any input whose second element is empty, returning 1 with this
            // text.
            Assert.Equal(1, Login("", out _, out string lStError));
            Assert.Equal("Usuario o clave no válidos", lStError);
            // A plain string in place of an object array is expected to fail as a COMException.
            Assert.Throws<COMException>(() => gServidor.ProgramLogin("ana", out _, out _));
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServerDate()
        {
            Login();
            // Client and server share this machine's clock, so five seconds covers the round trip.
            Assert.InRange((gServidor.BuscarFechaServidor() - DateTime.Now).TotalSeconds, -5, 5);
        }

        [Fact]
        public void ProviderData_IsSavedAndReadBack()
        {
            Login();
            var lPaquete = new byte[] { 1, 2, 3 };
            object lOwner = null, lParams = 5;
            // The server stores the byte packet under "clientes" and returns null, which the test
            // expects to reach the caller as DBNull.Value.
            Assert.Equal(DBNull.Value, gServidor.AS_ApplyUpdates("clientes", lPaquete, -1, out int lErrores, ref lOwner));
            Assert.Equal(0, lErrores);
            // The same packet is read back from the static table, and RecsOut is the requested
            // count, 7. The server sets OwnerData to the null CommandText; the test expects it and
            // lParams to come back as empty strings.
            Assert.Equal(lPaquete, gServidor.AS_GetRecords("clientes", 7, out int lRecs, 0, null, ref lParams, ref lOwner));
            Assert.Equal(7, lRecs);
            Assert.Equal("", lOwner);
            Assert.Equal("", lParams);
            // Contains rather than equality, because the static table also holds names added by
            // other tests in this process.
            Assert.Contains("clientes", ((string)gServidor.AS_GetProviderNames()).Split(','));
            // A timed-out AS_ApplyUpdates may have been applied already, so it is not resent.
            ReiniciarServidor();
            // The call lands on a session without a login. The expected COMException text asks the
            // user to log in again.
            var lError = Assert.Throws<COMException>(() => gServidor.AS_ApplyUpdates("reenvio", lPaquete, -1, out _, ref lOwner));
            Assert.EndsWith("por favor ingrese nuevamente", lError.Message);
        }

        [Fact]
        public void OtherProviderCalls_HandBackWhatTheySend()
        {
            Login();
            object lOwner = "dueño", lParams = null;
            // The server returns the array's length, so 1 shows that DBNull.Value reaches it as a
            // one-element array.
            Assert.Equal(1, gServidor.AS_DataRequest("clientes", DBNull.Value));
            // AS_GetParams and AS_RowRequest hand back the owner data and the row unchanged.
            Assert.Equal("dueño", gServidor.AS_GetParams("clientes", ref lOwner));
            Assert.Equal("fila", gServidor.AS_RowRequest("clientes", "fila", 1, ref lOwner));
            // The server copies CommandText into Params, so "borrar" comes back through the ref
            // argument.
            gServidor.AS_Execute("clientes", "borrar", ref lParams, ref lOwner);
            Assert.Equal("borrar", lParams);
        }

        [Fact]
        public void EjecutarSQL_RunsForTheAssignedCompany()
        {
            Login();
            // The company is kept in this session's AppServer instance, so it must be set on the
            // same session that EjecutarSQL uses.
            gServidor.AsignaEmpresa(new object[] { "E01" });
            // The result is the input length, 1. The server hands back {company, first input},
            // which here is {"E01", "select 1"}.
            Assert.Equal(1, gServidor.EjecutarSQL(new object[] { "select 1" }, out object lDataOut, out _));
            Assert.Equal(new object[] { "E01", "select 1" }, (object[])lDataOut);
        }

        [Fact]
        public void Generic_AndExecRemoteFunction_ReachTheServer()
        {
            Login();
            // Generic returns the input length, 2, and echoes the array.
            Assert.Equal(2, gServidor.Generic(new object[] { "a", 1 }, out object lDataOut));
            Assert.Equal(new object[] { "a", 1 }, (object[])lDataOut);
            // DBNull.Value is expected to come back as a one-element array holding an empty
            // string.
            gServidor.Generic(DBNull.Value, out lDataOut);
            Assert.Equal(new object[] { "" }, (object[])lDataOut);
            // ExecRemoteFunction returns the input length, 3, and hands back only the method name.
            Assert.Equal(3, gServidor.ExecRemoteFunction("Calcular", new object[] { 1, 2, 3 }, out lDataOut, out _));
            Assert.Equal(new object[] { "Calcular" }, (object[])lDataOut);
        }

        [Fact]
        public void ProgramCalls_ReachTheServer()
        {
            Login();
            // The server joins the user code to each program, so "ana" + "/" + "P1" gives
            // "ana/P1".
            gServidor.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "A", "ana", out object lDataOut);
            Assert.Equal(new object[] { "ana/P1", "ana/P2" }, (object[])lDataOut);
            // GenerarRMT returns the input length. ActualizarSalidas returns nothing, so the test
            // only checks that it does not throw.
            Assert.Equal(2, gServidor.GenerarRMT(new object[] { "r1", "r2" }));
            gServidor.ActualizarSalidas("P1");
        }

        [Fact]
        public void NonArrayInputs_AreReportedAsTheCodeSays()
        {
            Login();
            // EjecutarSQL is expected to wrap the cast failure in a COMException whose text starts
            // with the exception's type name. Generic and AS_DataRequest let the
            // InvalidCastException itself through.
            var lError = Assert.Throws<COMException>(() => gServidor.EjecutarSQL("select 1", out _, out _));
            Assert.StartsWith(typeof(InvalidCastException).FullName, lError.Message);
            Assert.Throws<InvalidCastException>(() => gServidor.Generic("a", out _));
            Assert.Throws<InvalidCastException>(() => gServidor.AS_DataRequest("clientes", "a"));
        }

        [Fact]
        public void ServiceFault_IsACOMExceptionWithTheFaultText()
        {
            // This session has no login, so AppServer throws a FaultException. The test expects
            // the fault's text as the COMException message.
            var lError = Assert.Throws<COMException>(() => gServidor.Generic(new object[] { 1 }, out _));
            Assert.Equal("Sesión no iniciada", lError.Message);
        }

        [Fact]
        public void Session_IsRestoredAfterTheServerDropsIt()
        {
            Login();
            object lOwner = null, lParams = 5;
            // Each restart drops the logged-in session. AS_GetRecords and EjecutarSQL are still
            // expected to succeed, as RecsOut 2 and the return of 1 show, and the server allows
            // that only after a login on the new session.
            ReiniciarServidor();
            gServidor.AS_GetRecords("vacio", 2, out int lRecs, 0, "cmd", ref lParams, ref lOwner);
            Assert.Equal(2, lRecs);
            ReiniciarServidor();
            Assert.Equal(1, gServidor.EjecutarSQL(new object[] { "select 1" }, out _, out _));
            ReiniciarServidor();
            // Generic is expected not to be retried. It fails with the text asking for a new
            // login.
            var lError = Assert.Throws<COMException>(() => gServidor.Generic(new object[] { 1 }, out _));
            Assert.EndsWith("por favor ingrese nuevamente", lError.Message);
        }

        [Fact]
        public void Session_IsNotRestoredWhenTheReplayedLoginIsRefused()
        {
            Login();
            // After this refused login, the test expects the login after the restart to fail as
            // well, with the server's refusal text surfacing from AS_GetRecords.
            Login("", out _, out _);
            object lOwner = null, lParams = 5;
            ReiniciarServidor();
            var lError = Assert.Throws<COMException>(() => gServidor.AS_GetRecords("vacio", 2, out _, 0, "cmd", ref lParams, ref lOwner));
            Assert.Equal("Usuario o clave no válidos", lError.Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            Login();
            // After Dispose, every call is expected to fail as a COMException. The class's own
            // Dispose still aborts the host afterward.
            gServidor.Dispose();
            Assert.Throws<COMException>(() => gServidor.Generic(new object[] { 1 }, out _));
        }
    }
}
