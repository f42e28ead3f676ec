using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using AppServerBridge;
using Xunit;

// Each test calls AppServerComBridge as the COM client does, against the stand-in server hosted here.
public class AppServerComBridgeTests : IDisposable
{
    readonly int port;
    ServiceHost host;
    /// <summary>
    /// One bridge per test instance; Connect gives it its host and port.
    /// </summary>
    readonly AppServerComBridge bridge = new AppServerComBridge();

    public AppServerComBridgeTests()
    {
        // Binding to port 0 lets the system choose a free port, and the listener is stopped at
        // once so the host can bind that same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Llamadas is static and shared by every test in the process, so it is emptied before the
        // host opens; the lock is the same one Anotar takes when it appends.
        lock (Servidor.Llamadas) Servidor.Llamadas.Clear();
        host = Servidor.Iniciar(port, "ana", "secreto");
    }

    public void Dispose()
    {
        host.Abort();
    }

    int Connect(string password, out object dataOut, out string error)
    {
        bridge.Set_Appserver("127.0.0.1", port.ToString());
        return bridge.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
    }

    void LogIn()
    {
        object dataOut;
        string error;
        // Asserting code 0 here keeps a failed login from showing up later as an unrelated
        // failure.
        Assert.Equal(0, Connect("secreto", out dataOut, out error));
    }

    string LastCall(int back = 1)
    {
        // back counts from the end: 1 is the latest call and 2 the one before it; with fewer than
        // back entries the index is out of range and List throws ArgumentOutOfRangeException.
        lock (Servidor.Llamadas) return Servidor.Llamadas[Servidor.Llamadas.Count - back];
    }

    void Restart(string password)
    {
        host.Abort();
        // Servidor keeps the user and password in static fields, so the new password applies to
        // every later login, while the bridge's open channel still points at the aborted host.
        host = Servidor.Iniciar(port, "ana", password);
    }

    [Fact]
    public void ConnectAndLogIn()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Connect("secreto", out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        // A wrong password gives code 1 and the stub's message in error.
        Assert.Equal(1, Connect("mala", out dataOut, out error));
        Assert.Equal("Usuario o clave errados", error);
    }

    [Fact]
    public void FetchRecordsSendsCommandAndParamsAsTheContractNeeds()
    {
        LogIn();
        int errors;
        object owner = null;
        // Stores the two bytes as the delta for clientes in this session's provider table, which
        // AS_GetRecords then returns.
        bridge.AS_ApplyUpdates("clientes", new byte[] { 1, 2 }, 0, out errors, ref owner);

        int recsOut;
        object param = 5;
        // The log shows that the server saw the null CommandText as an empty string and the single
        // value 5 wrapped as a one-item array; RecsOut is the server's echo of Count, 10, and
        // param comes back as an empty string.
        Assert.Equal(new byte[] { 1, 2 }, bridge.AS_GetRecords("clientes", 10, out recsOut, 0, null, ref param, ref owner));
        Assert.Equal(10, recsOut);
        Assert.Equal("", param);
        Assert.Equal("AS_GetRecords(\"clientes\", 10, 0, \"\", {5}, null)", LastCall());

        // DBNull.Value as Params reaches the server as an array holding one empty string.
        param = DBNull.Value;
        bridge.AS_GetRecords("clientes", 1, out recsOut, 0, "SELECT", ref param, ref owner);
        Assert.Equal("AS_GetRecords(\"clientes\", 1, 0, \"SELECT\", {\"\"}, null)", LastCall());

        // An object array is sent as it stands, not wrapped again.
        param = new object[] { "a", 2 };
        bridge.AS_GetRecords("clientes", 1, out recsOut, 0, "", ref param, ref owner);
        Assert.Equal("AS_GetRecords(\"clientes\", 1, 0, \"\", {\"a\", 2}, null)", LastCall());
        Assert.Equal("", param);
    }

    [Fact]
    public void ApplyUpdatesSendsDeltaAndTurnsNullResultIntoDBNull()
    {
        LogIn();
        int errors = -1;
        object owner = "dueño";
        // The stub returns null for an update, and the bridge hands DBNull.Value to the COM client
        // instead; ErrorCount is overwritten by the server's 0.
        Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("clientes", new byte[] { 7 }, 3, out errors, ref owner));
        Assert.Equal(0, errors);
        Assert.Equal("AS_ApplyUpdates(\"clientes\", 0x07, 3, \"dueño\")", LastCall());
    }

    [Fact]
    public void ProviderInformation()
    {
        LogIn();
        int errors;
        object owner = null;
        bridge.AS_ApplyUpdates("clientes", new byte[] { 1 }, 0, out errors, ref owner);
        bridge.AS_ApplyUpdates("pedidos", new byte[] { 2 }, 0, out errors, ref owner);
        // Each applied provider is a key in the session's table, and the stub joins the keys with
        // commas.
        Assert.Equal("clientes,pedidos", bridge.AS_GetProviderNames());

        owner = "parametros";
        // The stub returns OwnerData unchanged, so the value put in owner comes back.
        Assert.Equal("parametros", bridge.AS_GetParams("clientes", ref owner));
    }

    [Fact]
    public void DataAndRowRequests()
    {
        LogIn();
        // The stub returns the first item of Data, so DBNull, sent as an array with one empty
        // string, comes back as an empty string, and the array with x and 1 gives x.
        Assert.Equal("", bridge.AS_DataRequest("clientes", DBNull.Value));
        Assert.Equal("AS_DataRequest(\"clientes\", {\"\"})", LastCall());
        Assert.Equal("x", bridge.AS_DataRequest("clientes", new object[] { "x", 1 }));

        object owner = null;
        // The stub echoes the row, and its log prints the bytes as hex.
        Assert.Equal(new byte[] { 4, 5 }, bridge.AS_RowRequest("clientes", new byte[] { 4, 5 }, 2, ref owner));
        Assert.Equal("AS_RowRequest(\"clientes\", 0x0405, 2, null)", LastCall());
    }

    [Fact]
    public void ExecuteSendsCommandAndReportsServerFault()
    {
        LogIn();
        object param = "p", owner = null;
        bridge.AS_Execute("clientes", "BORRAR", ref param, ref owner);
        Assert.Equal("AS_Execute(\"clientes\", \"BORRAR\", \"p\", null)", LastCall());

        // An empty command makes the stub throw a FaultException, and the bridge surfaces it as a
        // COMException carrying the same message.
        var e = Assert.Throws<COMException>(() => bridge.AS_Execute("clientes", "", ref param, ref owner));
        Assert.Equal("Comando vacio para el proveedor clientes", e.Message);
    }

    [Fact]
    public void GenericSendsDBNullAsEmptyItem()
    {
        LogIn();
        object dataOut;
        // The stub returns the array length and echoes the array, so DBNull, sent as one empty
        // item, gives 1.
        Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);
        Assert.Equal(2, bridge.Generic(new object[] { "a", "b" }, out dataOut));
        Assert.Equal(new object[] { "a", "b" }, (object[])dataOut);
    }

    [Fact]
    public void ServerDate()
    {
        LogIn();
        // Client and stub read the same machine clock, so a minute either side leaves room for a
        // slow run.
        Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ProgramExitAndCompanyReachTheServer()
    {
        LogIn();
        bridge.ActualizarSalidas("NOM001");
        Assert.Equal("ActualizarSalidas(\"NOM001\")", LastCall());
        bridge.AsignaEmpresa(new object[] { "EMP01" });
        Assert.Equal("AsignaEmpresa({\"EMP01\"})", LastCall());
    }

    [Fact]
    public void ProgramPaths()
    {
        LogIn();
        object paths;
        // The stub builds each path from pStParams, a slash and the program code, in the order
        // given.
        bridge.BuscarPathProgramaArreglo(new object[] { "NOM001", "CON002" }, "C:", "A", "ana", out paths);
        Assert.Equal(new object[] { "C:/NOM001", "C:/CON002" }, (object[])paths);
    }

    [Fact]
    public void GenerateRmt()
    {
        LogIn();
        // The stub returns the item count, 3 here.
        Assert.Equal(3, bridge.GenerarRMT(new object[] { "a", "b", "c" }));
        Assert.Equal("GenerarRMT({\"a\", \"b\", \"c\"})", LastCall());
    }

    [Fact]
    public void RunSql()
    {
        LogIn();
        object dataOut;
        string error;
        // The stub echoes the statement, returns the item count and leaves the error empty.
        Assert.Equal(1, bridge.EjecutarSQL(new object[] { "UPDATE t SET c = 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "UPDATE t SET c = 1" }, (object[])dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void RetryingCallsLogInAgainAfterServerRestart()
    {
        LogIn();
        Restart("secreto");
        int recsOut;
        object param = DBNull.Value, owner = null;
        // The restarted host opens a new session with an empty provider table, so null comes back;
        // ProgramLogin being the entry before last shows the bridge logged in again and then
        // repeated the read.
        Assert.Null(bridge.AS_GetRecords("clientes", 1, out recsOut, 0, "", ref param, ref owner));
        Assert.Equal("ProgramLogin({\"ana\", \"secreto\"})", LastCall(2));

        // On Mono the restart shows as a timeout: an update or statement that timed out may still
        // complete on the server, so the bridge logs in again but does not send it twice.
        Restart("secreto");
        int errors;
        Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => bridge.AS_ApplyUpdates("clientes", new byte[] { 1 }, 0, out errors, ref owner)).Message);
        Assert.Equal("ProgramLogin({\"ana\", \"secreto\"})", LastCall());

        Restart("secreto");
        object dataOut;
        string error;
        Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
        Assert.Equal("ProgramLogin({\"ana\", \"secreto\"})", LastCall());
        // The next call runs on the new login and goes through; the stub counts one statement.
        Assert.Equal(1, bridge.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));

        Restart("otra");
        // After the password changes, the bridge's new login fails, and the login error text
        // becomes the COMException message.
        var e = Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        Assert.Equal("Usuario o clave errados", e.Message);
    }

    [Fact]
    public void CallBeforeSetAppserverFailsAsComException()
    {
        // Nothing has been connected yet, and the failure must still reach the caller as a
        // COMException.
        Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        LogIn();
        bridge.Dispose();
        // After Dispose the channel is closed, and the ObjectDisposedException from using it shows
        // up in the COMException message.
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => bridge.BuscarFechaServidor()).Message);
    }
}
