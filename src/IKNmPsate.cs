/*
 * Declares the COM-visible contract that KNmPsate implements; parameters are typed as object so
 * COM variants pass through, and the implementation casts them to the object arrays its service
 * calls need.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPsateBD
{
    /// <summary>
    /// A fixed GUID keeps the interface's COM identity stable across rebuilds.
    /// </summary>
    [Guid("512FFAB0-526C-46B7-B12E-C4192799783D")]
    [ComVisible(true)]
    public interface IKNmPsate
    {
        void Set_Appserver(string address, string serviceName);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
        int Procesar(Object pDataIn, out Object pDataOut, out string pStError);
        int Progreso(Object pDataIn, out Object pDataOut, out string pStError);
    }
}
