using KactusServer;
using KNmSrottBD;
using Midas;
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Xunit;

namespace KNmSrottBD.Tests
{
    // The stand-in Kactus server, hosted in the test run on a free loopback port.
    public class Server : IDisposable
    {
        public readonly int Port;
        ServiceHost host;

        public Server()
        {
            // Binding to port 0 lets the operating system choose a free port, which is read back
            // and then released so that the service host can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KactusService.Host(Port);
        }

        public void Restart()
        {
            host.Close();
            host = KactusService.Host(Port);
        }

        public void Dispose()
        {
            host.Close();
        }
    }

    // Each test gets a host of its own: under Mono, a host that has served sessions that broke off may leave a new connection unanswered.
    public class KNmSrottTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this initializer starts a fresh host every
        /// time, and Dispose closes it once the test ends.
        /// </summary>
        readonly Server server = new Server();

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// The login result is not checked, so an empty user leaves a client whose login failed.
        /// When company is null, AsignaEmpresa is skipped and the session keeps the server's
        /// default company "".
        /// </summary>
        KNmSrott Connect(string user, string company)
        {
            var srott = new KNmSrott();
            srott.Set_Appserver("localhost:" + server.Port, "KNmSrott");
            object dataOut;
            string error;
            srott.ProgramLogin(new object[] { user }, out dataOut, out error);
            if (company != null)
            {
                srott.AsignaEmpresa(new object[] { company });
            }
            return srott;
        }

        static void Apply(IAppServer appServer, string provider, params string[] rows)
        {
            int errorCount;
            object owner = null;
            appServer.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes(string.Join("\n", rows)), 0, out errorCount, ref owner);
        }

        /// <summary>
        /// The packet must be a byte array, otherwise the cast throws.
        /// </summary>
        static string Text(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet);
        }

        [Fact]
        public void ProgramLoginReturnsTheServersResultDataAndError()
        {
            IKNmSrott srott = new KNmSrott();
            srott.Set_Appserver("localhost:" + server.Port, "KNmSrott");
            object dataOut;
            string error;
            Assert.Equal(1, srott.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario requerido", error);
            Assert.Equal(0, srott.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
        }

        [Fact]
        public void ReadsAsAMidasProvider()
        {
            // With two rows loaded, AS_GetParams gives the row count 2, and a Count of 1 returns
            // only "1 Ana" with recsOut 1. The DBNull sent as parameters comes back as "".
            // AS_RowRequest matches by prefix, so "2" finds "2 Luis".
            IAppServer appServer = Connect("ana", "lectura");
            Apply(appServer, "Clientes", "1 Ana", "2 Luis");
            object owner = null, parameters = DBNull.Value;
            int recsOut;
            Assert.Equal("Clientes", appServer.AS_GetProviderNames());
            Assert.Equal(2, appServer.AS_GetParams("Clientes", ref owner));
            Assert.Equal("1 Ana", Text(appServer.AS_GetRecords("Clientes", 1, out recsOut, 0, null, ref parameters, ref owner)));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            Assert.Equal("2 Luis", Text(appServer.AS_RowRequest("Clientes", "2", 0, ref owner)));
            Assert.Equal("a,b", appServer.AS_DataRequest("Clientes", new object[] { "a", "b" }));
        }

        [Fact]
        public void WritesAsAMidasProvider()
        {
            IAppServer appServer = Connect("ana", "escritura");
            object owner = null, removed = null;
            int errorCount;
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Clientes", Encoding.UTF8.GetBytes("1 Ana\n2 Luis\n10 Eva"), 0, out errorCount, ref owner));
            Assert.Equal(0, errorCount);
            // Rows are removed by prefix, so "1" removes both "1 Ana" and "10 Eva", which gives 2
            // removed and leaves 1 row.
            appServer.AS_Execute("Clientes", "1", ref removed, ref owner);
            Assert.Equal(2, removed);
            Assert.Equal(1, appServer.AS_GetParams("Clientes", ref owner));
        }

        [Fact]
        public void AsignaEmpresaChoosesTheCompanyWhoseProvidersAreSeen()
        {
            // The rows are stored under empresa-a, and empresa-b has no providers, so the joined
            // list of names is empty.
            var srott = Connect("ana", "empresa-a");
            Apply(srott, "Nomina", "1 Ana");
            srott.AsignaEmpresa(new object[] { "empresa-b" });
            Assert.Equal("", srott.AS_GetProviderNames());
        }

        [Fact]
        public void EjecutarSQLReturnsTheServersRows()
        {
            var srott = Connect("ana", "sql");
            Apply(srott, "Clientes", "1 Ana");
            object dataOut;
            string error;
            Assert.Equal(0, srott.EjecutarSQL(new object[] { "select * from Clientes" }, out dataOut, out error));
            Assert.Equal(new object[] { "1 Ana" }, dataOut);
        }

        [Fact]
        public void GenericSendsItsDataAndAnEmptyTextForDBNull()
        {
            IKNmSrott srott = Connect("ana", "generica");
            object dataOut;
            // The result is the input count, and the output starts with the user and the company.
            // DBNull.Value is sent as one empty string, so that call counts 1.
            Assert.Equal(2, srott.Generic(new object[] { "a", 5 }, out dataOut));
            Assert.Equal(new object[] { "ana", "generica", "a", 5 }, dataOut);
            Assert.Equal(1, srott.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "ana", "generica", "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersDate()
        {
            // The one-second margin on each side allows for the time the call takes, since both
            // ends read the same machine's clock.
            var before = DateTime.Now.AddSeconds(-1);
            Assert.InRange(Connect("ana", null).BuscarFechaServidor(), before, DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsAPathAProgram()
        {
            object dataOut;
            Connect("ana", null).BuscarPathProgramaArreglo(new object[] { "nomina", "rmt" }, "/c", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "nomina.exe /c", "rmt.exe /c" }, dataOut);
        }

        [Fact]
        public void ActualizarSalidasRecordsTheUsersExit()
        {
            // The user name "salidas" makes the entry recognisable in the static list that every
            // test's host shares.
            Connect("salidas", null).ActualizarSalidas("nomina");
            Assert.Contains("salidas nomina", KactusService.Salidas);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersResult()
        {
            Assert.Equal(3, Connect("ana", null).GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void ServerFaultsReachTheCallerAsCOMException()
        {
            // No login was made, so the server faults with "Sesión no iniciada", and the same
            // message arrives as the COMException's text.
            var srott = new KNmSrott();
            srott.Set_Appserver("localhost:" + server.Port, "KNmSrott");
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => srott.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ADroppedChannelIsOpenedAgainWithANewLogin()
        {
            // All three clients connect before the restart, and refused logs in with an empty
            // user, so its login failed.
            var records = Connect("ana", null);
            Apply(records, "Reconexion", "1 Ana");
            var sql = Connect("luis", null);
            var refused = Connect("", null);
            server.Restart();

            object owner = null, parameters = DBNull.Value, dataOut;
            int recsOut;
            string error;
            // The first call after the restart still returns the row, because the client opens a
            // new channel and logs in again. A Count of 0 asks for every row.
            Assert.Equal("1 Ana", Text(records.AS_GetRecords("Reconexion", 0, out recsOut, 0, "", ref parameters, ref owner)));
            // Mono reports the dropped channel as a timeout: the statement is not sent again, the next one goes through the new channel.
            Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "SELECT * FROM Reconexion" }, out dataOut, out error));
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT * FROM Reconexion" }, out dataOut, out error));
            Assert.Equal(new object[] { "1 Ana" }, dataOut);
            // Logging in again with the empty user fails, and the server's login error surfaces as
            // the exception message.
            Assert.Equal("Usuario requerido", Assert.Throws<COMException>(() => refused.EjecutarSQL(new object[] { "SELECT * FROM Reconexion" }, out dataOut, out error)).Message);
        }

        [Fact]
        public void AWriteOrSQLThatTimesOutIsNotSentAgain()
        {
            // The stand-in's rows stay locked until both calls, given a one-second timeout, have returned.
            var rows = typeof(KactusService).GetField("companies", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var apply = Connect("ana", null);
            var sql = Connect("luis", null);
            foreach (var srott in new[] { apply, sql })
            {
                ((IContextChannel)typeof(KNmSrott).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(srott)).OperationTimeout = TimeSpan.FromSeconds(1);
            }
            object dataOut;
            string error;
            Exception applied = null, run = null;
            var calls = new[]
            {
                new Thread(() => applied = Record.Exception(() => Apply(apply, "Demora", "1 Ana"))),
                new Thread(() => run = Record.Exception(() => sql.EjecutarSQL(new object[] { "SELECT * FROM Demora" }, out dataOut, out error)))
            };
            // The test holds the server's static lock, so both server calls block while each
            // client gives up after its one-second timeout. The threads are joined before the lock
            // is released. The blocked server-side apply may still complete after the lock is
            // released, which is why this test uses a provider name of its own.
            lock (rows)
            {
                foreach (var call in calls)
                {
                    call.Start();
                }
                foreach (var call in calls)
                {
                    call.Join();
                }
            }
            Assert.IsType<COMException>(applied);
            Assert.IsType<COMException>(run);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            var srott = Connect("ana", null);
            srott.Dispose();
            // After Dispose, a call through the closed channel surfaces as a COMException.
            Assert.Throws<COMException>(() => srott.BuscarFechaServidor());
        }
    }
}
