// Stand-in for the application server that KBiDhila calls over WCF, which can't be had here.
// It hosts IKBiDhilaWCF over NetTcp and answers each call from the values it carries and from its
// own state: the providers' data in memory, shared by all sessions, and each session's login and
// company; ActualizarSalidas' printed line records the program's code with the session's id.
// Run: mono AppServer.exe PORT (net.tcp://localhost:PORT/KBiDhilaWCF).
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KBiDhilaBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKBiDhilaWCF
    {
        private static readonly Dictionary<string, object> providers = new Dictionary<string, object>();

        private string user;
        private string company;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKBiDhilaWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KBiDhilaWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("AppServer escuchando en net.tcp://localhost:" + args[0] + "/KBiDhilaWCF");
            // Without a console to read, it runs until it is ended.
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            host.Close();
        }

        private static string Text(object value)
        {
            object[] items = value as object[];
            if (items != null)
            {
                return "{" + string.Join(", ", items.Select(Text)) + "}";
            }
            byte[] bytes = value as byte[];
            if (bytes != null)
            {
                return "byte[" + bytes.Length + "]";
            }
            return value == null ? "null" : value.ToString();
        }

        private static string Call(string operation, params object[] values)
        {
            string line = operation + " " + string.Join(" ", values.Select(Text));
            Console.WriteLine(line);
            return line;
        }

        private string LoggedIn(string operation, params object[] values)
        {
            string line = Call(operation, values);
            if (user == null)
            {
                throw new FaultException("El usuario no ha iniciado sesión");
            }
            return line;
        }

        private static string Id
        {
            get { return OperationContext.Current.SessionId; }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", pDataIN);
            string login = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string password = pDataIN != null && pDataIN.Length > 1 ? pDataIN[1] as string : null;
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
            {
                pDataOUT = new object[0];
                pStError = "El usuario o la contraseña están vacíos";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user, Id };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            LoggedIn("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (providers)
            {
                providers[ProviderName] = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            LoggedIn("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object data;
            lock (providers)
            {
                providers.TryGetValue(ProviderName, out data);
            }
            RecsOut = data == null ? 0 : 1;
            return data;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return LoggedIn("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            LoggedIn("AS_GetProviderNames");
            lock (providers)
            {
                return string.Join(",", providers.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return LoggedIn("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return LoggedIn("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            LoggedIn("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            LoggedIn("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn("ActualizarSalidas", pStCodProg, Id);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn("AsignaEmpresa", pDataIN);
            string empresa = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(empresa))
            {
                throw new FaultException("No se indicó la empresa");
            }
            company = empresa;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            LoggedIn("EjecutarSQL", pDataIN, company);
            string statement = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(statement))
            {
                pDataOUT = new object[0];
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pDataOUT = new object[] { statement, company };
            pStError = "";
            return 0;
        }
    }
}
