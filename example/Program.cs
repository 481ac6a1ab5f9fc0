using System;
using KBpGappaBD;

namespace Example
{
    /// <summary>
    /// Plays the desktop client's part: connect, log in, ask for the server's date.
    /// Usage: example HOST PORT USER
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new KBpGappa();
            server.Set_Appserver(args[0], args[1]);
            object data_out;
            string txtError;
            int result = server.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "" }, out data_out, out txtError);
            Console.WriteLine("ProgramLogin: " + result + " " + txtError);
            if (result == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            }
            server.Dispose();
        }
    }
}
