// Stand-in for the application server behind the IRalviLioWCF contract, which can't be had here.
// Hosts the contract on loopback, prints and records every call, and computes each answer from the
// request. Usage: AppServer.exe PORT USER PASSWORD
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IAppServerWcf
    {
        public static string Usuario, Clave;
        public static readonly List<string> Llamadas = new List<string>();
        readonly Dictionary<string, object> proveedores = new Dictionary<string, object>();

        public static ServiceHost Iniciar(int puerto, string usuario, string clave)
        {
            Usuario = usuario;
            Clave = clave;
            var host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + puerto + "/");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("AppServer listening on net.tcp://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        static string Texto(object valor)
        {
            if (valor == null) return "null";
            if (valor is string) return "\"" + valor + "\"";
            if (valor is byte[]) return "0x" + BitConverter.ToString((byte[])valor).Replace("-", "");
            if (valor is object[]) return "{" + string.Join(", ", ((object[])valor).Select(Texto)) + "}";
            return valor.ToString();
        }

        static void Anotar(string operacion, params object[] argumentos)
        {
            string linea = operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")";
            lock (Llamadas) Llamadas.Add(linea);
            Console.WriteLine(linea);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Anotar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Anotar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            object datos;
            return proveedores.TryGetValue(ProviderName, out datos) ? datos : null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Anotar("AS_DataRequest", ProviderName, Data);
            return Data[0];
        }

        public object AS_GetProviderNames()
        {
            Anotar("AS_GetProviderNames");
            return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Anotar("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Anotar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Anotar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("Comando vacio para el proveedor " + ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Anotar("ProgramLogin", (object)pDataIN);
            if (pDataIN != null && pDataIN.Length >= 2 && Equals(pDataIN[0], Usuario) && Equals(pDataIN[1], Clave))
            {
                pDataOUT = new object[] { Usuario };
                pStError = "";
                return 0;
            }
            pDataOUT = null;
            pStError = "Usuario o clave errados";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Anotar("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Anotar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Anotar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Anotar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(pStParams + "/" + programa)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Anotar("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Anotar("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Anotar("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
