/*
 * Declares the COM-visible contract, under a fixed interface GUID, through which COM clients point
 * the component at a server, log in and call the service operations other than the provider calls.
 * Arrays travel as plain object values that the implementation casts to object[].
 */
using System;
using System.Runtime.InteropServices;

namespace KNmTucacBD
{
    [Guid("1C4D1F6F-F4CF-4832-AC03-184A33BB76A5")]
    [ComVisible(true)]
    public interface IKNmTucac
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int ExecRemoteFunction(string pStMetodo, object pDataIn, out object pDataOut, out string pStError);
    }
}
