// Stand-in for the Kactus application server: a plain WCF service of the contract IKNmSrottWCF
// that answers from each call's input, the session's user and company, and rows kept in memory.
using KNmSrottBD.ServiceReference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusService : IKNmSrottWCF
    {
        // company -> provider -> rows, shared by all sessions while the server runs.
        static readonly Dictionary<string, Dictionary<string, List<string>>> companies = new Dictionary<string, Dictionary<string, List<string>>>();
        public static readonly List<string> Salidas = new List<string>();

        string user, company = "";

        public static ServiceHost Host(int port)
        {
            var host = new ServiceHost(typeof(KactusService));
            host.AddServiceEndpoint(typeof(IKNmSrottWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmSrott");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Host(port);
            Console.WriteLine("Listening on net.tcp://localhost:" + port + "/KNmSrott");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        void Session()
        {
            if (user == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        Dictionary<string, List<string>> Providers()
        {
            Session();
            if (!companies.ContainsKey(company))
            {
                companies[company] = new Dictionary<string, List<string>>();
            }
            return companies[company];
        }

        List<string> Rows(string ProviderName)
        {
            List<string> rows;
            if (!Providers().TryGetValue(ProviderName, out rows))
            {
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            }
            return rows;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = null;
            pStError = "";
            if (name == "")
            {
                pStError = "Usuario requerido";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Session();
            company = Convert.ToString(pDataIN[0]);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (companies)
            {
                var providers = Providers();
                if (!providers.ContainsKey(ProviderName))
                {
                    providers[ProviderName] = new List<string>();
                }
                providers[ProviderName].AddRange(Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (companies)
            {
                var rows = Rows(ProviderName);
                var taken = Count > 0 ? rows.Take(Count).ToList() : rows;
                RecsOut = taken.Count;
                return Encoding.UTF8.GetBytes(string.Join("\n", taken));
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (companies)
            {
                string row = Rows(ProviderName).FirstOrDefault(r => r.StartsWith(Convert.ToString(Row)));
                return row == null ? null : Encoding.UTF8.GetBytes(row);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (companies)
            {
                Params = Rows(ProviderName).RemoveAll(r => r.StartsWith(CommandText));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (companies)
            {
                return Rows(ProviderName).Count;
            }
        }

        public object AS_GetProviderNames()
        {
            lock (companies)
            {
                return string.Join("\n", Providers().Keys);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Session();
            return string.Join(",", Data);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Session();
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Session();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Session();
            string salida = user + " " + pStCodProg;
            lock (Salidas)
            {
                Salidas.Add(salida);
            }
            Console.WriteLine(salida);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Session();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Session();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Session();
            string sql = Convert.ToString(pDataIN[0]);
            var match = Regex.Match(sql, @"^SELECT \* FROM (\S+)$", RegexOptions.IgnoreCase);
            pDataOUT = null;
            pStError = "";
            if (!match.Success)
            {
                pStError = "Sentencia no soportada: " + sql;
                return 1;
            }
            lock (companies)
            {
                pDataOUT = Rows(match.Groups[1].Value).ToArray<object>();
            }
            return 0;
        }
    }
}
