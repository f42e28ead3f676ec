// The COM client's part: creates the bridge, connects, logs in and asks for the server's date.
// Usage: Example.exe HOST PORT USER PASSWORD
using System;
using AppServerBridge;

class Program
{
    static void Main(string[] args)
    {
        using (var bridge = new AppServerComBridge())
        {
            bridge.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int code = bridge.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            var items = dataOut as object[];
            Console.WriteLine("ProgramLogin: " + code + " " + (items == null ? "null" : "{" + string.Join(", ", items) + "}") + " \"" + error + "\"");
            Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
        }
    }
}
