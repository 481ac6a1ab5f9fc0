// Stand-in for the WCF application server, which can't be had here. It hosts the contract of
// src/ServiceReference/IKBpGappaWCF.cs on net.tcp, prints a line per call and answers from what it
// was given; it holds none of the real server's logic.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KBpGappaBD.ServiceReference;

namespace Stubs
{
    /// <summary>
    /// One instance per session. ProgramLogin has to succeed before any other call. Mono sends the
    /// text of a thrown FaultException only when exception details are included.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKBpGappaWCF
    {
        /// <summary>
        /// The data kept by AS_ApplyUpdates, by provider name, shared by all sessions.
        /// </summary>
        private static readonly Dictionary<string, object> g_providers = new Dictionary<string, object>();
        private bool g_loggedIn;

        public static void Main(string[] args)
        {
            var host = Open(int.Parse(args[0]));
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/ (Ctrl+C stops)");
            stop.WaitOne();
            host.Close();
        }

        /// <summary>
        /// Opens the service on net.tcp://localhost:port/ and returns the open host.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKBpGappaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            host.Open();
            return host;
        }

        /// <summary>
        /// Prints the call and refuses it while the session has not logged in.
        /// </summary>
        private void Call(string operation, params object[] arguments)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", arguments) + ")");
            if (!g_loggedIn)
            {
                throw new FaultException(operation + ": log in first with ProgramLogin");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var user = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            Console.WriteLine("ProgramLogin(" + user + ")");
            pDataOUT = null;
            if (string.IsNullOrEmpty(user))
            {
                pStError = "ProgramLogin: no user given";
                return 1;
            }
            g_loggedIn = true;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, MaxErrors);
            lock (g_providers)
            {
                g_providers[ProviderName] = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, CommandText);
            RecsOut = Params == null ? 0 : Params.Length;
            lock (g_providers)
            {
                object data;
                return g_providers.TryGetValue(ProviderName, out data) ? data : null;
            }
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (g_providers)
            {
                return string.Join(",", g_providers.Keys);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName);
            return Data == null ? 0 : Data.Length;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText);
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new FaultException("AS_Execute: no command text given");
            }
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN == null ? 0 : pDataIN.Length);
            pDataOUT = pDataIN;
            return pDataIN == null ? 0 : pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN == null ? 0 : pDataIN.Length);
            return pDataIN == null ? 0 : pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN == null ? 0 : pDataIN.Length);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN == null ? 0 : pDataIN.Length);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
