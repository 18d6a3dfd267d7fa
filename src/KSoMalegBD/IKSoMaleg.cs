using System;
using System.Runtime.InteropServices;

namespace KSoMalegBD
{
    /// <summary>
    /// Servicio que integra el acceso a metodos generales de la BD y los servicios MIDAS.APPSERVER
    /// </summary>
    [ComVisible(true), Guid("E54318ED-DC49-46A5-B2BD-D97E50EADE11")]
    public interface IKSoMaleg
    {
        /// <summary>
        /// Set_Appserver must be called before any other member, since every other member uses the
        /// channel it creates. Arrays are typed object so COM callers can pass Variants.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);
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
