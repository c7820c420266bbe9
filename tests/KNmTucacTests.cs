using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Xunit;

namespace KNmTucacBD.Tests
{
    /// <summary>
    /// Calls KNmTucac as a COM host does, against the stand-in application server hosted on a free localhost port.
    /// </summary>
    public class KNmTucacTests : IDisposable
    {
        readonly int gPuerto;
        ServiceHost gHost;
        readonly KNmTucac gServidor = new KNmTucac();

        public KNmTucacTests()
        {
            var lEscucha = new TcpListener(IPAddress.Loopback, 0);
            lEscucha.Start();
            gPuerto = ((IPEndPoint)lEscucha.LocalEndpoint).Port;
            lEscucha.Stop();
            gHost = AppServer.AppServer.Abrir(gPuerto);
            gServidor.Set_Appserver("localhost", gPuerto.ToString());
        }

        public void Dispose()
        {
            gHost.Abort();
        }

        int Login(string pStClave, out object pDataOUT, out string pStError)
        {
            return gServidor.ProgramLogin(new object[] { "ana", pStClave }, out pDataOUT, out pStError);
        }

        [Fact]
        public void ProgramLogin_ReturnsZeroAndTheUser()
        {
            Assert.Equal(0, Login("clave", out object lDataOut, out _));
            Assert.Equal(new object[] { "ana" }, (object[])lDataOut);
        }
    }
}
