using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KBpGappaBD.Tests
{
    /// <summary>
    /// Drives KBpGappa as its COM caller does, against the stand-in application server hosted on a
    /// localhost port of its own for each test.
    /// </summary>
    public class KBpGappaTests : IDisposable
    {
        private readonly string g_port;
        private ServiceHost g_host;

        public KBpGappaTests()
        {
            // Binding to port 0 lets the OS choose an unused port; it is read back and released so
            // the host can listen on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            g_port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            g_host = Stubs.AppServer.Open(int.Parse(g_port));
        }

        public void Dispose()
        {
            // Abort drops the host at once, without the orderly shutdown that Close tries while
            // client sessions are still open.
            g_host.Abort();
        }

        private KBpGappa Connect()
        {
            var server = new KBpGappa();
            server.Set_Appserver("localhost", g_port);
            return server;
        }

        private KBpGappa LogIn()
        {
            var server = Connect();
            object data_out;
            string txtError;
            // Every test that needs a session depends on this login succeeding, so the helper
            // fails the test right away if it doesn't.
            Assert.Equal(0, server.ProgramLogin(new object[] { "alice" }, out data_out, out txtError));
            return server;
        }

        /// <summary>
        /// Closes the host and opens a new one on the same port, so the channels to the old one
        /// are broken.
        /// </summary>
        private void RestartHost()
        {
            g_host.Close();
            g_host = Stubs.AppServer.Open(int.Parse(g_port));
        }

        [Fact]
        public void ProgramLogin_LogsInAndRefusesAnEmptyUser()
        {
            var server = Connect();
            object data_out;
            string txtError;

            Assert.Equal(1, server.ProgramLogin(new object[] { "" }, out data_out, out txtError));
            Assert.Contains("no user", txtError);

            Assert.Equal(0, server.ProgramLogin(new object[] { "alice", "secret" }, out data_out, out txtError));
            Assert.Equal(new object[] { "alice", "secret" }, (object[])data_out);
            Assert.Equal("", txtError);

            // A plain string where an array is expected must be refused with a COMException rather
            // than reach the service.
            Assert.Throws<COMException>(() => server.ProgramLogin("alice", out data_out, out txtError));
        }

        [Fact]
        public void ProviderData_IsAppliedListedAndReadBack()
        {
            var server = LogIn();
            var packet = new byte[] { 1, 2, 3 };
            object owner = "";
            int errorCount;
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Clientes", packet, 0, out errorCount, ref owner));
            Assert.Equal(0, errorCount);

            object parameters = DBNull.Value;
            int recsOut;
            Assert.Equal(packet, server.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal(1, recsOut);
            // The ref parameters are expected to come back as an empty string whatever was passed
            // in.
            Assert.Equal("", parameters);

            parameters = new object[] { "a", "b" };
            server.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parameters, ref owner);
            Assert.Equal(2, recsOut);
            Assert.Equal("", parameters);

            Assert.Contains("Clientes", ((string)server.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void DataParamsAndRowRequests_ReachTheProvider()
        {
            var server = LogIn();
            object owner = "";
            Assert.Equal(3, server.AS_DataRequest("Clientes", new object[] { "a", "b", "c" }));
            // DBNull counts as one element on the server, matching its conversion to a one-element
            // array.
            Assert.Equal(1, server.AS_DataRequest("Clientes", DBNull.Value));
            Assert.Equal("Clientes", server.AS_GetParams("Clientes", ref owner));
            Assert.Equal("row 7", server.AS_RowRequest("Clientes", "row 7", 0, ref owner));
        }

        [Fact]
        public void AS_Execute_SetsOwnerDataAndReportsTheFault()
        {
            var server = LogIn();
            object parameters = "";
            object owner = "";
            server.AS_Execute("Clientes", "DELETE", ref parameters, ref owner);
            Assert.Equal("DELETE", owner);

            var ex = Assert.Throws<COMException>(() => server.AS_Execute("Clientes", "", ref parameters, ref owner));
            Assert.Contains("no command text", ex.Message);
        }

        [Fact]
        public void GenericCalls_ReturnTheServiceResults()
        {
            var server = LogIn();
            object data_out;
            Assert.Equal(2, server.Generic(new object[] { "a", 5 }, out data_out));
            Assert.Equal(new object[] { "a", 5 }, (object[])data_out);
            Assert.Equal(1, server.Generic(DBNull.Value, out data_out));
            Assert.Equal(new object[] { "" }, (object[])data_out);

            string pStError;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out data_out, out pStError));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])data_out);
            Assert.Equal("", pStError);

            server.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "A", "alice", out data_out);
            Assert.Equal(new object[] { "P1", "P2" }, (object[])data_out);

            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresa_NeedALogin()
        {
            var server = Connect();
            Assert.Contains("log in first", Assert.Throws<COMException>(() => server.ActualizarSalidas("P1")).Message);
            Assert.Contains("log in first", Assert.Throws<COMException>(() => server.AsignaEmpresa(new object[] { "E1" })).Message);

            object data_out;
            string txtError;
            server.ProgramLogin(new object[] { "alice" }, out data_out, out txtError);
            server.ActualizarSalidas("P1");
            server.AsignaEmpresa(new object[] { "E1" });
        }

        [Fact]
        public void LostConnection_ReconnectsLogsInAndRetries()
        {
            var server = LogIn();
            object owner = "";
            int errorCount;
            server.AS_ApplyUpdates("Pedidos", new byte[] { 7 }, 0, out errorCount, ref owner);
            // Reads KBpGappa's private field com to keep the channel in use before the restart, so
            // its state can be checked afterwards.
            var oldChannel = (ICommunicationObject)typeof(KBpGappa).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);

            RestartHost();
            object parameters = DBNull.Value;
            int recsOut;
            Assert.Equal(new byte[] { 7 }, server.AS_GetRecords("Pedidos", -1, out recsOut, 0, "", ref parameters, ref owner));
            // The broken channel is expected to be closed once it has been replaced.
            Assert.Equal(CommunicationState.Closed, oldChannel.State);

            RestartHost();
            object data_out;
            string pStError;
            // A second restart checks that the retry also covers calls that return through out
            // parameters.
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 2" }, out data_out, out pStError));
            Assert.Equal(new object[] { "SELECT 2" }, (object[])data_out);
        }

        [Fact]
        public void LostConnection_WithoutReconnect_IsReported()
        {
            var login = LogIn();
            var generic = LogIn();
            g_host.Close();

            object data_out;
            string txtError;
            // With no server, ProgramLogin is still expected to return 0, with the failure
            // reported only through a non-empty txtError.
            Assert.Equal(0, login.ProgramLogin(new object[] { "alice" }, out data_out, out txtError));
            Assert.NotEmpty(txtError);

            // Other calls are expected to throw a COMException whose message ends with this fixed
            // text.
            var ex = Assert.Throws<COMException>(() => generic.Generic(new object[] { "a" }, out data_out));
            Assert.EndsWith("por favor ingrese nuevamente", ex.Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            var server = LogIn();
            server.Dispose();
            // After Dispose no call may go through; it must fail with a COMException.
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }
    }
}
