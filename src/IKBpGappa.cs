/*
 * Declares the COM-visible interface, under a fixed GUID, through which COM clients call KBpGappa:
 * Set_Appserver for the host and port, then ProgramLogin, Generic, EjecutarSQL and the other
 * operations, all using loosely typed object parameters and out results.
 */
using System;
using System.Runtime.InteropServices;

namespace KBpGappaBD
{
    [Guid("D2C92A7B-2DCD-4A2E-B514-AA227CD1BED9")]
    [ComVisible(true)]
    public interface IKBpGappa
    {        
        void Set_Appserver(string host, string port);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
