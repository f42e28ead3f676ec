/*
 * Declares a COM-visible interface with a fixed GUID for the login, generic call, server date,
 * program path, company and SQL operations that AppServerComBridge implements. It does not declare
 * the AS_ provider methods.
 */
using System;

namespace AppServerBridge
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("B40639F1-8076-4582-B8D9-E3E253E23600")]
    public interface IAppServerComBridge
    {
        void Set_Appserver(string host, string port);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);
       
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);



    }
}
