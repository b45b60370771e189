/*
 * Declares the COM-visible contract that COM clients program against: choosing an application
 * server, logging in, a generic exchange, reading the server date, and several data operations.
 * Every structured argument is an untyped object carrying an array.
 */
using System;
using Midas;
using System.Runtime.InteropServices;

namespace KNmSrottBD
{
    [Guid("14EFB927-F573-4B36-9686-E594C0CCF53C"), ComVisible(true)]
    public interface IKNmSrott
    {
        void Set_Appserver(string server, string service);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
