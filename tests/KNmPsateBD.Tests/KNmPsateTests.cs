/*
 * Tests KNmPsate end to end against KNmPsateServer's service. The constructor reserves a port,
 * sends the console to a synchronized log and opens the host; Dispose aborts the host and puts the
 * console back. Each test logs in through Login, calls one or more members, and checks results,
 * out values and the lines the service printed to log. RestartServer drops the server's sessions
 * to test reconnects, replayed logins and the COMExceptions the client raises, and TimedOut makes
 * a single call time out. The service keeps MIDAS rows in a static table that outlives every host
 * and test in the run, so each MIDAS test writes under its own provider name.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KNmPsateBD.ServiceReference;
using Xunit;

namespace KNmPsateBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in application server on its own loopback port, the way its Main
    /// does, and calls it through KNmPsate as the desktop client does. The tests share the
    /// console, where the stand-in prints one line per call, so they stay in one class and run
    /// one at a time.
    /// </summary>
    public class KNmPsateTests : IDisposable
    {
        /// <summary>
        /// The service part of the endpoint; the host is opened with it and Set_Appserver is given
        /// it.
        /// </summary>
        const string Name = "KNmPsate";
        /// <summary>
        /// Text that ends the client's COMException message when a call times out or the session is
        /// lost on a member that does not retry.
        /// </summary>
        const string Expired = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        readonly string address;
        /// <summary>
        /// Collects every line the service prints, so tests can check that a call reached the
        /// server and which user it ran as.
        /// </summary>
        readonly StringWriter log = new StringWriter();
        /// <summary>
        /// The synchronized wrapper around log that Console.Out points to; TimedOut locks this same
        /// object to stop all server prints.
        /// </summary>
        readonly TextWriter serverOut;
        /// <summary>
        /// The console before the constructor redirects it; Dispose puts it back.
        /// </summary>
        readonly TextWriter console = Console.Out;
        /// <summary>
        /// Not readonly because RestartServer replaces it with a new host at the same address.
        /// </summary>
        ServiceHost host;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh client with no
        /// channel or stored login.
        /// </summary>
        readonly KNmPsate client = new KNmPsate();
        object dataOut;
        string error;

        public KNmPsateTests()
        {
            // Port 0 makes the system pick a free loopback port; the listener is stopped at once
            // so the host can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            address = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            serverOut = TextWriter.Synchronized(log);
            // Redirected before the host opens so that all of the service's prints land in log.
            Console.SetOut(serverOut);
            host = KNmPsateServer.Program.Open(address, Name);
        }

        public void Dispose()
        {
            // Abort closes the host without waiting for the sessions still open on it.
            host.Abort();
            Console.SetOut(console);
        }

        /// <summary>
        /// Connects the client and logs in as the desktop client does.
        /// </summary>
        void Login(string user)
        {
            client.Set_Appserver(address, Name);
            // The service returns 0 for an accepted login; a failing assert here stops the test
            // before the member under test runs.
            Assert.Equal(0, client.ProgramLogin(new object[] { user }, out dataOut, out error));
        }

        /// <summary>
        /// Drops every session: the server is stopped and opened again at the same address.
        /// </summary>
        void RestartServer()
        {
            // Aborting drops every per-session instance, and with it the logged-in user; the
            // client's channel still points at the old session.
            host.Abort();
            host = KNmPsateServer.Program.Open(address, Name);
        }

        /// <summary>
        /// Makes the call time out on the client while the server still completes it: the
        /// server's line for the call waits on the console, which is held for a second, and the
        /// client's channel gives up after a fifth of that.
        /// </summary>
        COMException TimedOut(Action call)
        {
            // Reads KNmPsate's private channel field by reflection; if that field is renamed,
            // GetField gives null and this line throws.
            IContextChannel channel = (IContextChannel)typeof(KNmPsate).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            // The timeout stays on this channel, so any later call in the same test would also
            // give up after 200 ms; both tests call TimedOut last.
            channel.OperationTimeout = TimeSpan.FromMilliseconds(200);
            ManualResetEvent held = new ManualResetEvent(false);
            // held is set only after the lock is taken, so the call cannot print and finish before
            // the hold begins.
            Thread holder = new Thread(() => { lock (serverOut) { held.Set(); Thread.Sleep(1000); } });
            holder.Start();
            held.WaitOne();
            // The call runs on this thread; the service blocks on its print for the rest of the
            // second, so the client gives up at 200 ms and throws.
            COMException timedOut = Assert.Throws<COMException>(call);
            // Waits for the hold to end, so the server's held print is written before the test
            // goes on.
            holder.Join();
            return timedOut;
        }

        // Each member the desktop client calls

        [Fact]
        public void ServiceWrapperOpensSessionChannelToHostAndName()
        {
            // Uses the contract directly, without KNmPsate, to check the endpoint and session that
            // ServiceWrapper builds.
            IKNmPsateWCF channel = new KactusDiscovery.ServiceWrapper<IKNmPsateWCF>(address, Name).Channel;
            object[] loginOut;
            Assert.Equal(0, channel.ProgramLogin(new object[] { "ana" }, out loginOut, out error));
            IClientChannel clientChannel = (IClientChannel)channel;
            Assert.Equal(new Uri("net.tcp://" + address + "/" + Name), clientChannel.RemoteAddress.Uri);
            // A session id is present only because the binding gives the channel a session.
            Assert.NotNull(clientChannel.SessionId);
            clientChannel.Close();
        }

        [Fact]
        public void ProgramLoginReturnsServerResultAndRefusal()
        {
            Login("ana");
            // On success the service returns the user's name in the out data.
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", error);
            // An empty user is refused with 1 and a text, and the call does not throw.
            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario requerido", error);
        }

        [Fact]
        public void MidasReadsReturnServerReply()
        {
            Login("ana");
            int errorCount, recsOut;
            object ownerData = null, parameters = DBNull.Value;
            client.AS_ApplyUpdates("Lectura", "1;Ana", 0, out errorCount, ref ownerData);
            client.AS_ApplyUpdates("Lectura", "2;Luis", 0, out errorCount, ref ownerData);

            // Contains rather than Equal, since other tests may already have added providers to
            // the shared table.
            Assert.Contains("Lectura", ((string)client.AS_GetProviderNames()).Split(','));
            // The service answers AS_GetParams with the provider's row count, here 2.
            Assert.Equal(2, client.AS_GetParams("Lectura", ref ownerData));
            // With DBNull parameters the filter is empty, so both rows match and come back joined
            // by a newline.
            Assert.Equal("1;Ana\n2;Luis", client.AS_GetRecords("Lectura", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            // RowRequest gives the first row that starts with the text sent, so "2" matches
            // "2;Luis".
            Assert.Equal("2;Luis", client.AS_RowRequest("Lectura", "2", 0, ref ownerData));
            // The client sends the array as the Data argument, and the service replies with its
            // items joined by commas.
            Assert.Equal("a,b", client.AS_DataRequest("Lectura", new object[] { "a", "b" }));
        }

        [Fact]
        public void MidasWritesAreSeenByLaterReads()
        {
            Login("ana");
            int errorCount, recsOut;
            object ownerData = null, parameters = DBNull.Value;
            // The service returns null, and the client hands it to the caller as DBNull.Value.
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Escritura", "1;Ana", 0, out errorCount, ref ownerData));
            client.AS_ApplyUpdates("Escritura", "2;Luis", 0, out errorCount, ref ownerData);
            Assert.Equal(0, errorCount);

            object removed = null;
            client.AS_Execute("Escritura", "Ana", ref removed, ref ownerData);
            // AS_Execute removes each row that contains "Ana" and returns the number removed
            // through Params: 1.
            Assert.Equal(1, removed);
            Assert.Equal("2;Luis", client.AS_GetRecords("Escritura", -1, out recsOut, 0, "", ref parameters, ref ownerData));

            // A delta that times out may have been applied already, so it is not sent again.
            COMException timedOut = TimedOut(() => client.AS_ApplyUpdates("Escritura", "3;Eva", 0, out errorCount, ref ownerData));
            // The client raises the lost-session text for a timed-out write instead of sending it
            // again.
            Assert.EndsWith(Expired, timedOut.Message);
        }

        [Fact]
        public void GenericReturnsServerResultAndOutData()
        {
            Login("ana");
            // Generic's result is the length of the input array, and its out data is that array
            // unchanged.
            Assert.Equal(2, client.Generic(new object[] { "x", "y" }, out dataOut));
            Assert.Equal(new object[] { "x", "y" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidorAsksTheServer()
        {
            Login("ana");
            DateTime date = client.BuscarFechaServidor();
            // The service's printed line shows that the date came from the server, for the
            // logged-in user.
            Assert.Contains("BuscarFechaServidor user=ana", log.ToString());
            // A one-minute window allows for the time between the server's reading of the clock
            // and this one.
            Assert.InRange(date, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            Login("ana");
            client.ActualizarSalidas("PRG01");
            Assert.Contains("ActualizarSalidas user=ana PRG01", log.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesOnePathPerProgram()
        {
            Login("ana");
            client.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "", "A", "ana", out dataOut);
            // The service adds ".exe" to each program code, giving one path per code and in the
            // same order.
            Assert.Equal(new object[] { "PRG01.exe", "PRG02.exe" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMTReturnsServerResult()
        {
            Login("ana");
            Assert.Equal(3, client.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresaHoldsForLaterCalls()
        {
            Login("ana");
            // The company is kept in this session's service instance and returned as the first
            // item of EjecutarSQL's out data.
            client.AsignaEmpresa(new object[] { "EMP01" });
            client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error);
            Assert.Equal("EMP01", ((object[])dataOut)[0]);
        }

        [Fact]
        public void EjecutarSQLReturnsResultOutDataAndError()
        {
            Login("ana");
            // 1 is success here; 0 with an error text means an empty statement.
            Assert.Equal(1, client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal("select 1", ((object[])dataOut)[1]);
            Assert.Equal(0, client.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("SQL vacio", error);

            // A statement that times out may have run already, so it is not run again.
            COMException timedOut = TimedOut(() => client.EjecutarSQL(new object[] { "insert 1" }, out dataOut, out error));
            Assert.EndsWith(Expired, timedOut.Message);
        }

        [Fact]
        public void ProcesarStartsAndProgresoRisesTo100()
        {
            Login("ana");
            // Progreso adds 50 per call, capped at 100: 0 becomes 50, then 100.
            Assert.Equal(1, client.Procesar(new object[] { "nomina" }, out dataOut, out error));
            Assert.Equal(50, client.Progreso(new object[] { "nomina" }, out dataOut, out error));
            Assert.Equal(100, client.Progreso(new object[] { "nomina" }, out dataOut, out error));
            Assert.Equal(new object[] { "nomina", 100 }, (object[])dataOut);
        }

        [Fact]
        public void DisposeClosesChannelAndIsQuietWhenNeverConnected()
        {
            // A client that never called Set_Appserver can be disposed without throwing.
            new KNmPsate().Dispose();
            Login("ana");
            client.Dispose();
            // After Dispose, calls fail with a COMException whose message names
            // ObjectDisposedException.
            COMException closed = Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out dataOut));
            Assert.Contains(typeof(ObjectDisposedException).FullName, closed.Message);
        }

        // Conversions, faults, reconnects and release

        [Fact]
        public void CallBeforeSetAppserverIsCOMException()
        {
            // Without Set_Appserver there is no channel, and the call fails as a COMException.
            Assert.Throws<COMException>(() => client.Generic(new object[] { "a" }, out dataOut));
        }

        [Fact]
        public void ServerFaultIsCOMExceptionWithServerText()
        {
            client.Set_Appserver(address, Name);
            // Without a login the service faults, and the client raises a COMException with
            // exactly the fault's text.
            COMException fault = Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out dataOut));
            Assert.Equal("Sesion no iniciada", fault.Message);
        }

        [Fact]
        public void GetRecordsWrapsParamsAndHandsThemBackEmpty()
        {
            Login("ana");
            int errorCount, recsOut;
            object ownerData = null;
            client.AS_ApplyUpdates("Filtro", "1;Ana", 0, out errorCount, ref ownerData);
            client.AS_ApplyUpdates("Filtro", "2;Luis", 0, out errorCount, ref ownerData);

            object parameters = DBNull.Value;
            Assert.Equal("1;Ana\n2;Luis", client.AS_GetRecords("Filtro", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            // AS_GetRecords always hands the parameters back as an empty text, whatever was passed
            // in.
            Assert.Equal("", parameters);
            parameters = "Luis";
            // A single text is sent as the filter: "Luis" keeps only "2;Luis".
            Assert.Equal("2;Luis", client.AS_GetRecords("Filtro", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal("", parameters);
            // An array is sent as it is, and its first item is the filter.
            parameters = new object[] { "Ana" };
            Assert.Equal("1;Ana", client.AS_GetRecords("Filtro", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal("", parameters);
        }

        [Fact]
        public void DBNullInputIsSentAsOneEmptyText()
        {
            Login("ana");
            // DBNull input reaches the service as an array holding one empty text, so the join
            // gives "" and Generic counts 1.
            Assert.Equal("", client.AS_DataRequest("Lectura", DBNull.Value));
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void ReconnectReplaysLoginAndRetries()
        {
            Login("ana");
            RestartServer();
            // The client reconnects, replays the stored login and retries; the new session has no
            // processes, so the reply is 0 with "Proceso no iniciado".
            Assert.Equal(0, client.Progreso(new object[] { "nomina" }, out dataOut, out error));
            Assert.Equal("Proceso no iniciado", error);
            // The logged line carries user=ana, which shows that the login was replayed before the
            // retry.
            Assert.Contains("Progreso user=ana nomina", log.ToString());
        }

        [Fact]
        public void RefusedReplayRaisesServerText()
        {
            client.Set_Appserver(address, Name);
            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
            RestartServer();
            // The stored login was the refused one, so the replay is refused too and the client
            // raises the server's text.
            COMException refused = Assert.Throws<COMException>(() => client.Progreso(new object[] { "nomina" }, out dataOut, out error));
            Assert.Equal("Usuario requerido", refused.Message);
        }

        [Fact]
        public void NonRetryingMembersReportLostConnection()
        {
            Login("ana");
            RestartServer();
            // Generic does not retry after a lost session; it raises the lost-session text.
            COMException expired = Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out dataOut));
            Assert.EndsWith(Expired, expired.Message);
            // Each case logs in again, so every restart finds a live session to drop.
            Login("ana");
            RestartServer();
            // ProgramLogin and Procesar do not throw after a lost session: they return 0 and put a
            // text in error.
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.NotEmpty(error);
            Login("ana");
            RestartServer();
            Assert.Equal(0, client.Procesar(new object[] { "nomina" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }
    }
}
