// Stand-in for the application server's service, which can't be had here. One instance per
// session; the MIDAS rows are shared by all sessions. Values inside object arguments and results
// stay text or numbers, since Mono's WCF can't send an object[] inside an object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace KNmPsateServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmPsateService : KNmPsateBD.ServiceReference.IKNmPsateWCF
    {
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();

        string user;
        string company;
        readonly Dictionary<string, int> processes = new Dictionary<string, int>();

        /// <summary>
        /// Prints the call's line, then refuses it when the session has not logged in.
        /// </summary>
        void Begin(string operation, params object[] args)
        {
            Console.WriteLine(operation + " user=" + user + " " + string.Join(" ", args));
            if (user == null) throw new FaultException("Sesion no iniciada");
        }

        /// <summary>
        /// The provider's rows; an unknown provider has none. Callers hold the lock on Providers.
        /// </summary>
        static List<string> Rows(string ProviderName)
        {
            List<string> rows;
            return Providers.TryGetValue(ProviderName, out rows) ? rows : new List<string>();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Begin("AS_ApplyUpdates", ProviderName, Delta);
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName)) Providers[ProviderName] = new List<string>();
                Providers[ProviderName].Add(Convert.ToString(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string filter = Convert.ToString(Params[0]);
            Begin("AS_GetRecords", ProviderName, Count, filter);
            List<string> found;
            lock (Providers)
            {
                found = Rows(ProviderName).Where(row => row.Contains(filter)).ToList();
            }
            if (Count != -1) found = found.Take(Count).ToList();
            RecsOut = found.Count;
            return string.Join("\n", found);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Begin("AS_DataRequest", ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Begin("AS_GetProviderNames");
            lock (Providers)
            {
                return string.Join(",", Providers.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Begin("AS_GetParams", ProviderName);
            lock (Providers)
            {
                return Rows(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Begin("AS_RowRequest", ProviderName, Row);
            lock (Providers)
            {
                return Rows(ProviderName).FirstOrDefault(row => row.StartsWith(Convert.ToString(Row)));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Begin("AS_Execute", ProviderName, CommandText);
            lock (Providers)
            {
                Params = Rows(ProviderName).RemoveAll(row => row.Contains(CommandText));
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string login = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            Console.WriteLine("ProgramLogin user=" + login);
            pDataOUT = null;
            if (login == "")
            {
                pStError = "Usuario requerido";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Begin("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Begin("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Begin("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Begin("BuscarPathProgramaArreglo", pArrPrograma);
            pDataOUT = pArrPrograma.Select(code => (object)(code + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Begin("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Begin("AsignaEmpresa", pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Begin("EjecutarSQL", pDataIN);
            string sql = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            if (sql == "")
            {
                pStError = "SQL vacio";
                return 0;
            }
            pDataOUT = new object[] { company, sql };
            pStError = "";
            return 1;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Begin("Procesar", pDataIn);
            string name = Convert.ToString(pDataIn[0]);
            processes[name] = 0;
            pDataOut = new object[] { name };
            pStError = "";
            return 1;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Begin("Progreso", pDataIn);
            string name = Convert.ToString(pDataIn[0]);
            pDataOut = null;
            if (!processes.ContainsKey(name))
            {
                pStError = "Proceso no iniciado";
                return 0;
            }
            processes[name] = Math.Min(100, processes[name] + 50);
            pDataOut = new object[] { name, processes[name] };
            pStError = "";
            return processes[name];
        }
    }
}
