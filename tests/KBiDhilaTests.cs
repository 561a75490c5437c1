/*
 * Runs KBiDhila against the stub AppServer hosted in this process. Each test opens the host on a
 * free loopback port and points the client at it; Dispose tears both down. The tests check login
 * answers, provider data round trips, echoed calls, the kinds of params, retry after a server
 * restart, and how faults reach the caller. The server keeps each session's login and company per
 * session, but provider data lives in one static dictionary. That data outlives restarts and is
 * shared by every test in the process.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBiDhilaBD;
using Xunit;

namespace KBiDhilaBD.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each [Fact], so every test gets its own port, host and
    /// client.
    /// </summary>
    public class KBiDhilaTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        private readonly KBiDhila kb = new KBiDhila();

        public KBiDhilaTests()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so the host can
            // bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.AppServer.Open(port);
            kb.Set_Appserver("localhost:" + port, "KBiDhilaWCF");
        }

        public void Dispose()
        {
            kb.Dispose();
            host.Close();
        }

        /// <summary>
        /// The stub faults every call but ProgramLogin until the session has a user, so tests that
        /// use other calls start here.
        /// </summary>
        private void Login()
        {
            object outData;
            string error;
            Assert.Equal(0, kb.ProgramLogin(new object[] { "ana", "clave" }, out outData, out error));
        }

        [Fact]
        public void ProgramLogin_AcceptsUserAndPassword_AndRefusesAnEmptyOne()
        {
            object outData;
            string error;
            Assert.Equal(1, kb.ProgramLogin(new object[] { "ana", "" }, out outData, out error));
            Assert.Contains("vacíos", error);
            // A failed attempt leaves the session open, so a second login on it succeeds.
            Assert.Equal(0, kb.ProgramLogin(new object[] { "ana", "clave" }, out outData, out error));
            Assert.Equal("ana", ((object[])outData)[0]);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProviderData_IsAppliedReadAndAnswered()
        {
            Login();
            byte[] packet = { 1, 2, 3 };
            object owner = null;
            int errors, recs;
            // The stub returns null here, yet the client answers DBNull.Value.
            Assert.Equal(DBNull.Value, kb.AS_ApplyUpdates("clientes", packet, -1, out errors, ref owner));
            Assert.Equal(0, errors);
            object prms = DBNull.Value;
            Assert.Equal(packet, kb.AS_GetRecords("clientes", -1, out recs, 0, "", ref prms, ref owner));
            Assert.Equal(1, recs);
            // Contains rather than Equal, because the static provider dictionary may hold names
            // stored by other tests.
            Assert.Contains("clientes", ((string)kb.AS_GetProviderNames()).Split(','));
            // The stub returns its printed line. DBNull.Value arrives as an empty array, shown {},
            // and an array shows as {1, a}.
            Assert.Equal("AS_DataRequest clientes {}", kb.AS_DataRequest("clientes", DBNull.Value));
            Assert.Equal("AS_DataRequest clientes {1, a}", kb.AS_DataRequest("clientes", new object[] { 1, "a" }));
            owner = "dueño";
            Assert.Equal("AS_GetParams clientes dueño", kb.AS_GetParams("clientes", ref owner));
            Assert.Equal("AS_RowRequest clientes fila 2 dueño", kb.AS_RowRequest("clientes", "fila", 2, ref owner));
            prms = 7;
            kb.AS_Execute("clientes", "DELETE FROM clientes", ref prms, ref owner);
            // The stub writes CommandText into OwnerData, and the ref argument carries it back.
            Assert.Equal("DELETE FROM clientes", owner);
        }

        [Fact]
        public void GetRecords_SendsEachKindOfParamsAndClearsThem()
        {
            Login();
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            // The in-process host prints each call to Console.Out, so output is captured to check
            // what reached the server; finally restores the console.
            Console.SetOut(log);
            try
            {
                object owner = null;
                int recs;
                foreach (object sent in new object[] { DBNull.Value, 5, new object[] { 1, "a" } })
                {
                    object prms = sent;
                    // "vacio" was never stored, so the answer is null with 0 records. Each kind of
                    // params is cleared to "" afterward.
                    Assert.Null(kb.AS_GetRecords("vacio", 10, out recs, 0, null, ref prms, ref owner));
                    Assert.Equal(0, recs);
                    Assert.Equal("", prms);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            // The null CommandText shows as empty text between two spaces, and 5 arrives wrapped
            // as {5}. The last "" is left by the final newline.
            Assert.Equal(new[] { "AS_GetRecords vacio 10 0  {} null", "AS_GetRecords vacio 10 0  {5} null",
                "AS_GetRecords vacio 10 0  {1, a} null", "" }, log.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }

        [Fact]
        public void OtherCalls_AnswerFromTheirValues()
        {
            Login();
            object outData;
            string error;
            Assert.Equal(2, kb.Generic(new object[] { "a", 1 }, out outData));
            Assert.Equal(new object[] { "a", 1 }, outData);
            Assert.InRange(kb.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            kb.ActualizarSalidas("P01");
            kb.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "par", "A", "U1", out outData);
            Assert.Equal(new object[] { "P01", "P02", "par", "A", "U1" }, outData);
            Assert.Equal(3, kb.GenerarRMT(new object[] { 1, 2, 3 }));
            kb.AsignaEmpresa(new object[] { "EMP1" });
            // EMP1, set just before on the same session, comes back beside the statement.
            Assert.Equal(0, kb.EjecutarSQL(new object[] { "SELECT 1" }, out outData, out error));
            Assert.Equal(new object[] { "SELECT 1", "EMP1" }, outData);
            Assert.Equal(1, kb.EjecutarSQL(new object[] { "" }, out outData, out error));
            Assert.Contains("vacía", error);
            Assert.Empty((object[])outData);
        }

        private void RestartServer()
        {
            // A new host has no logged-in sessions, but the static provider data survives.
            host.Close();
            host = AppServer.AppServer.Open(port);
        }

        [Fact]
        public void LostSession_LogsInAgainOnlyWhereTheCallRetries()
        {
            Login();
            object owner = null, prms = DBNull.Value, outData;
            int errors, recs;
            kb.AS_ApplyUpdates("pedidos", new byte[] { 9 }, -1, out errors, ref owner);
            RestartServer();
            // The packet stored before the restart comes back, so this call logged in again and
            // retried.
            Assert.Equal(new byte[] { 9 }, kb.AS_GetRecords("pedidos", -1, out recs, 0, "", ref prms, ref owner));
            RestartServer();
            string error;
            Assert.Equal(0, kb.EjecutarSQL(new object[] { "SELECT 2" }, out outData, out error));
            Assert.Equal("SELECT 2", ((object[])outData)[0]);
            RestartServer();
            // Generic does not retry and reports the lost session as a COMException.
            COMException generic = Assert.Throws<COMException>(() => kb.Generic(new object[] { "a" }, out outData));
            Assert.Contains("inactividad", generic.Message);
            // A fresh Set_Appserver and login give a working session again.
            kb.Set_Appserver("localhost:" + port, "KBiDhilaWCF");
            Login();
            RestartServer();
            COMException execute = Assert.Throws<COMException>(() => kb.AS_Execute("pedidos", "X", ref prms, ref owner));
            Assert.Contains("inactividad", execute.Message);
        }

        [Fact]
        public void Errors_ReachTheCallerAsComExceptionOrLoginText()
        {
            object owner = null;
            // Before login the stub's fault text reaches the caller as the COMException message.
            Assert.Contains("no ha iniciado", Assert.Throws<COMException>(() => kb.AS_GetParams("x", ref owner)).Message);
            Login();
            Assert.Contains("empresa", Assert.Throws<COMException>(() => kb.AsignaEmpresa(new object[0])).Message);
            // With the host closed, ProgramLogin still returns 0. It signals failure through
            // outData 0 and a non-empty error.
            host.Close();
            object outData;
            string error;
            Assert.Equal(0, kb.ProgramLogin(new object[] { "ana", "clave" }, out outData, out error));
            Assert.Equal(0, outData);
            Assert.NotEmpty(error);
        }
    }
}
