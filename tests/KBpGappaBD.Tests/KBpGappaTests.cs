using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBpGappaBD;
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
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            g_port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            g_host = Stubs.AppServer.Open(int.Parse(g_port));
        }

        public void Dispose()
        {
            g_host.Abort();
        }

        private KBpGappa Connect()
        {
            var server = new KBpGappa();
            server.Set_Appserver("localhost", g_port);
            return server;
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
        }
    }
}
