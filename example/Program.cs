// Does the desktop client's part: creates KNmPsate and uses it through IKNmPsate and
// Midas.IAppServer, as the client does.
using System;
using KNmPsateBD;

namespace Example
{
    class Program
    {
        /// <summary>
        /// mono Example.exe HOST:PORT NAME USER
        /// </summary>
        static int Main(string[] args)
        {
            KNmPsate server = new KNmPsate();
            IKNmPsate session = server;
            Midas.IAppServer provider = server;
            object dataOut;
            string error;

            // Set_Appserver must come before any other call; HOST:PORT and NAME address the
            // application server.
            session.Set_Appserver(args[0], args[1]);
            int result = session.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + error);
            // A non-zero result is a refusal and error holds the server's text; the client is
            // disposed before leaving.
            if (result != 0)
            {
                server.Dispose();
                return 1;
            }

            int errorCount;
            object ownerData = null;
            provider.AS_ApplyUpdates("Empleados", "1;Ana;Contabilidad", 0, out errorCount, ref ownerData);
            provider.AS_ApplyUpdates("Empleados", "2;Luis;Sistemas", 0, out errorCount, ref ownerData);

            int recsOut;
            // DBNull goes out as one empty filter, which matches every row; a count of -1 asks for
            // all of them.
            object parameters = DBNull.Value;
            object records = provider.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Console.WriteLine(records);
            Console.WriteLine("RecsOut: " + recsOut);

            Console.WriteLine("BuscarFechaServidor: " + session.BuscarFechaServidor());
            server.Dispose();
            return 0;
        }
    }
}
