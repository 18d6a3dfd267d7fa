/*
 * Exercises KSoMaleg end to end against one server process that ServerFixture starts for the class
 * and shares across all its tests. The server keeps user and company per session, so most tests
 * first go through Connect, which logs in as "ana"; the expected outputs follow from that state,
 * for example company stays null until AsignaEmpresa is called on the same connection. Tests that
 * stop the server leave it running again on the same port for those that follow.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KSoMalegBD.Tests
{
    // Each test uses KSoMaleg as the Kactus client does, against the stand-in server.
    public class KSoMalegTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Shared across tests; its Port stays fixed over Stop and Start, so clients built before a
        /// restart still reach the new process.
        /// </summary>
        readonly ServerFixture server;

        public KSoMalegTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Hands back a client already logged in as "ana"; the caller disposes it.
        /// </summary>
        KSoMaleg Connect()
        {
            var ksomaleg = new KSoMaleg();
            ksomaleg.Set_Appserver("127.0.0.1", server.Port);
            object dataOut;
            string error;
            Assert.Equal(0, ksomaleg.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            return ksomaleg;
        }

        [Fact]
        public void ProgramLogin_ReturnsTheUserOrTheServersError()
        {
            using (var ksomaleg = new KSoMaleg())
            {
                ksomaleg.Set_Appserver("127.0.0.1", server.Port);
                object dataOut;
                string error;
                // An empty user is expected as result 1 with the server's message in error, not as
                // an exception.
                Assert.Equal(1, ksomaleg.ProgramLogin(new object[] { "" }, out dataOut, out error));
                Assert.Equal("El usuario es obligatorio", error);
                Assert.Equal(0, ksomaleg.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, dataOut);
            }
            // The port from FreePort has no server started on it, so a failed connection is
            // expected as result 1 with some error text rather than a throw.
            using (var unreachable = new KSoMaleg())
            {
                unreachable.Set_Appserver("127.0.0.1", ServerFixture.FreePort());
                object dataOut;
                string error;
                Assert.Equal(1, unreachable.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
                Assert.NotEmpty(error);
            }
        }

        [Fact]
        public void Generic_ReturnsTheCountAndTheInput()
        {
            using (var ksomaleg = Connect())
            {
                object dataOut;
                // Generic answers with the input count, here 2, and puts the session's user and
                // company ahead of the inputs; company is null since AsignaEmpresa was not called
                // on this connection.
                Assert.Equal(2, ksomaleg.Generic(new object[] { "nomina", 7 }, out dataOut));
                Assert.Equal(new object[] { "ana", null, "nomina", 7 }, dataOut);
            }
        }

        [Fact]
        public void AsignaEmpresa_ShowsInALaterGeneric()
        {
            using (var ksomaleg = Connect())
            {
                ksomaleg.AsignaEmpresa(new object[] { "EMP01" });
                object dataOut;
                ksomaleg.Generic(new object[] { "x" }, out dataOut);
                // The company set by AsignaEmpresa stays in the session and shows as the second
                // item.
                Assert.Equal(new object[] { "ana", "EMP01", "x" }, dataOut);
            }
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersTime()
        {
            using (var ksomaleg = Connect())
            {
                // Only a two-minute window around the local clock is checked, since the time comes
                // from the server's own clock.
                Assert.InRange(ksomaleg.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidasAndGenerarRMT_ReachTheServer()
        {
            using (var ksomaleg = Connect())
            {
                ksomaleg.ActualizarSalidas("NM0001");
                // ActualizarSalidas returns nothing, so only the absence of a fault is checked;
                // GenerarRMT answers with the number of inputs, here 3.
                Assert.Equal(3, ksomaleg.GenerarRMT(new object[] { "a", "b", "c" }));
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsOnePathPerProgram()
        {
            using (var ksomaleg = Connect())
            {
                object dataOut;
                ksomaleg.BuscarPathProgramaArreglo(new object[] { "NM0001", "NM0002" }, "", "A", "ana", out dataOut);
                // Each program name comes back with ".exe" appended, in input order.
                Assert.Equal(new object[] { "NM0001.exe", "NM0002.exe" }, dataOut);
            }
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheAnswerOrTheServersError()
        {
            using (var ksomaleg = Connect())
            {
                object dataOut;
                string error;
                Assert.Equal(0, ksomaleg.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                // The answer is statement, user and company; company is null because none was
                // assigned.
                Assert.Equal(new object[] { "SELECT 1", "ana", null }, dataOut);
                Assert.Null(error);
                // An empty statement gives result 1 and the error text, with no fault.
                Assert.Equal(1, ksomaleg.EjecutarSQL(new object[] { "" }, out dataOut, out error));
                Assert.Equal("La sentencia SQL esta vacia", error);
            }
        }

        [Fact]
        public void MidasAppServer_KeepsAndReturnsProviderData()
        {
            using (var ksomaleg = Connect())
            {
                Midas.IAppServer appServer = ksomaleg;
                object owner = "dueno";
                int errors, recs;
                // The server returns null for AS_ApplyUpdates, yet DBNull.Value is what the caller
                // is expected to get; each call appends one delta to this session's "Empleados"
                // list.
                Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Empleados", new object[] { 1, "Ana" }, -1, out errors, ref owner));
                Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Empleados", new object[] { 2, "Luis" }, -1, out errors, ref owner));
                Assert.Equal(0, errors);
                object parameters = DBNull.Value;
                // With two deltas stored, Count 1 takes only the first, so recs is 1; Count -1
                // just below takes all, so recs is 2.
                Assert.Equal(new object[] { new object[] { 1, "Ana" } }, appServer.AS_GetRecords("Empleados", 1, out recs, 0, null, ref parameters, ref owner));
                Assert.Equal(1, recs);
                appServer.AS_GetRecords("Empleados", -1, out recs, 0, null, ref parameters, ref owner);
                Assert.Equal(2, recs);
                Assert.Equal(new object[] { "Empleados" }, appServer.AS_GetProviderNames());

                parameters = new object[] { "EMP01" };
                // AS_Execute keeps Params under the provider name, and AS_GetParams hands that
                // same value back.
                appServer.AS_Execute("Empleados", "DELETE FROM EMPLEADOS", ref parameters, ref owner);
                Assert.Equal(new object[] { "EMP01" }, appServer.AS_GetParams("Empleados", ref owner));
                Assert.Equal("fila", appServer.AS_RowRequest("Empleados", "fila", 1, ref owner));
                // DBNull.Value sent as Data is expected back as a one-item array holding an empty
                // string.
                Assert.Equal(new object[] { "" }, appServer.AS_DataRequest("Empleados", DBNull.Value));
                // OwnerData went by ref through every call above and must come back unchanged.
                Assert.Equal("dueno", owner);
            }
        }

        [Fact]
        public void ServerFault_ReachesTheCallerAsCOMException()
        {
            // No ProgramLogin on this connection, so the server faults Generic; the fault text is
            // expected as the COMException message.
            using (var ksomaleg = new KSoMaleg())
            {
                ksomaleg.Set_Appserver("127.0.0.1", server.Port);
                object dataOut;
                var fault = Assert.Throws<COMException>(() => ksomaleg.Generic(new object[] { "x" }, out dataOut));
                Assert.Equal("La sesion no ha ingresado: llame ProgramLogin primero", fault.Message);
            }
        }

        [Fact]
        public void DroppedConnection_ReconnectsLogsInAgainAndRetries()
        {
            using (var sql = Connect())
            using (var records = Connect())
            {
                // Killing the process drops both sessions and their stored records.
                server.Stop();
                server.Start();
                object dataOut, parameters = "", owner = null;
                string error;
                int recs;
                // The answer can only hold "ana" if a fresh ProgramLogin ran on the new session,
                // as the server sets user nowhere else; the empty AS_GetRecords result shows the
                // earlier deltas are gone.
                Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1", "ana", null }, dataOut);
                Assert.Equal(new object[0], records.AS_GetRecords("Empleados", -1, out recs, 0, null, ref parameters, ref owner));

                // a write that timed out may have run on the server: it comes back as an error, not run again
                foreach (var ksomaleg in new[] { sql, records })
                    ((IContextChannel)typeof(KSoMaleg).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ksomaleg)).OperationTimeout = TimeSpan.Zero;
                // Each client's private channel now has a zero OperationTimeout, so both writes
                // below time out at once and must surface as COMException whose message begins
                // with the TimeoutException type name.
                var sqlTimeout = Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "DELETE FROM EMPLEADOS" }, out dataOut, out error));
                var updatesTimeout = Assert.Throws<COMException>(() => records.AS_ApplyUpdates("Empleados", new object[] { 1, "Ana" }, -1, out recs, ref owner));
                Assert.StartsWith("System.TimeoutException", sqlTimeout.Message);
                Assert.StartsWith("System.TimeoutException", updatesTimeout.Message);
            }
            // mono's listener misses a connection made right after a channel is aborted: the stand-in starts anew
            server.Stop();
            server.Start();
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            var ksomaleg = Connect();
            // After Dispose the channel is closed, so a later call is expected to throw
            // COMException rather than open a new one.
            ksomaleg.Dispose();
            object dataOut;
            Assert.Throws<COMException>(() => ksomaleg.Generic(new object[] { "x" }, out dataOut));
        }
    }
}
