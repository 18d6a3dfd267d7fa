/*
 * Lets COM clients call a remote WCF service: each public method takes COM-friendly `object`
 * arguments, turns them into the `object[]` shapes the `com` channel expects, and makes the call.
 * Every WCF or other error is rethrown as a `COMException`. `Set_Appserver` must run first, since
 * `com` stays null until then. `ProgramLogin` should run before any call that can reconnect,
 * because it stores the login input in `g_data_in`. On a `CommunicationException`, several
 * wrappers call `InicializaServer`, which rebuilds the channel from the stored server and port,
 * replays the login and then lets the wrapper repeat its call once. `Dispose` closes the channel,
 * or aborts it if it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;

namespace KSoMalegBD
{
    /// <summary>
    /// `AutoDual` exposes the class's own public members to COM through a dual interface. The
    /// `ProgId` lets late-bound clients create the object by name.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("5D15CC2C-91DE-4C0F-8921-6CE8F5781BF4"), ProgId("KSoMalegBD.KSoMaleg")]
    public class KSoMaleg : IKSoMaleg, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Suffix for the errors raised on timeout and on a broken connection; it is appended to
        /// the exception's type name, in some methods after two spaces and in others directly.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until `Set_Appserver` runs, and replaced with a new channel on every
        /// `Set_Appserver` call, including each reconnect. `Dispose` casts it to `IClientChannel`.
        /// </summary>
        private ServiceReference.IKSoMalegWCF com;
        //Variables Globales
        object g_data_in;
        /// <summary>
        /// Output and error text of the login replayed by `InicializaServer`; `g_Txterror` becomes
        /// the `COMException` message when that replay fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint saved by `Set_Appserver`, so `InicializaServer` can rebuild the channel without
        /// the caller.
        /// </summary>
        string g_servidor;
        string g_puerto;

        #region "MIDAS.APPSERVER"
        /*
         * ** CONTRATOS **
         */
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // `FaultException` derives from `CommunicationException`, so its catch must stay
                // first; otherwise server-side faults would trigger a reconnect instead of being
                // reported.
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reference would reach the COM caller as an empty variant, while
                // `DBNull.Value` marshals as a Null variant.
                if (ret == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return ret;
                }
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and logs in again, then repeats the call once; an exception from the
                // repeat is not caught by the sibling catch blocks and leaves the method as it is.
                InicializaServer();
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return ret;
                }
            }
            catch (System.TimeoutException exectimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exectimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message.ToString());
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null `CommandText` becomes an empty string before it is sent.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // Trace of the `Params` normalisation: `DBNull` becomes "" and is then wrapped, giving
            // {""}. An `object[]` such as {1,"x"} passes through unchanged. A scalar such as 5
            // becomes {5}.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] ParamsMS;

            if (Params is object[] && !(Params is System.DBNull))
            {
                ParamsMS = (object[])Params;
            }
            else
            {
                ParamsMS = new object[1];
                ParamsMS[0] = Params;
            }
            try
            {
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsMS, ref OwnerData);
                // `Params` is reset to "" after the call, so the array the service returns through
                // `ref ParamsMS` is not handed back to the COM caller.
                Params = "";
                return ret;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsMS, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (System.TimeoutException)
            {
                // Unlike the other wrappers, a timeout here also reconnects and retries the call
                // once.
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsMS, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception eother)
            {
                throw new System.Runtime.InteropServices.COMException(eother.GetType().FullName + eother.Message.ToString());
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] ObjParams;
            // The cast runs before the `try`, so a `Data` value that is neither `DBNull` nor an
            // array raises `InvalidCastException` directly, not a `COMException`. `DBNull` is sent
            // as {""}.
            if (!(Data is System.DBNull))
            {
                ObjParams = (object[])Data;
            }
            else
            {
                ObjParams = new object[1];
                ObjParams[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, ObjParams);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object ret = com.AS_DataRequest(ProviderName, ObjParams);
                return ret;
            }
            catch (System.TimeoutException exectimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exectimeout.GetType().FullName + Message);
            }
            catch (Exception eother)
            {
                throw new System.Runtime.InteropServices.COMException(eother.GetType().FullName + eother.Message.ToString());
            }
        }
        public object AS_GetProviderNames()
        {
            try
            {
                // Lists the provider names from the service; a communication error triggers one
                // reconnect and one retry.
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object ret = com.AS_GetProviderNames();
                return ret;
            }
            catch (System.TimeoutException exectimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exectimeout.GetType().FullName + Message);
            }
            catch (Exception eother)
            {
                throw new System.Runtime.InteropServices.COMException(eother.GetType().FullName + eother.Message.ToString());
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // `OwnerData` goes to the service by reference and receives whatever the service
                // writes back.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException exectimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exectimeout.GetType().FullName + Message);
            }
            catch (Exception eother)
            {
                throw new COMException(eother.GetType().FullName + eother.Message.ToString());
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Forwards the row request as is; `Row` and `RequestType` are not converted.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException exectimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exectimeout.GetType().FullName + Message);
            }
            catch (Exception eother)
            {
                throw new COMException(eother.GetType().FullName + eother.Message.ToString());
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // This wrapper does not reconnect; a communication error is reported straight away
                // as a `COMException` with the original message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.Message);
            }
            catch (System.TimeoutException exectimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exectimeout.GetType().FullName + Message);
            }
            catch (Exception eother)
            {
                throw new COMException(eother.GetType().FullName + eother.Message.ToString());
            }
        }
        #endregion
        #region "IKSoMaleg "

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] objpdata_in;
            try
            {
                // Saved before the cast, so even a failed login leaves the input in place for
                // `InicializaServer` to replay.
                g_data_in = p_data_in;

                // The cast sits inside the `try`, so a non-array input ends in the general catch
                // and becomes a `COMException`.
                objpdata_in = (object[])p_data_in;
                object[] objpdata_out;
                int I_ret = com.ProgramLogin(objpdata_in, out objpdata_out, out p_txtError);


                p_data_out = objpdata_out;
                return I_ret;


            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // Connection and timeout failures are returned as code 1 with the message in
                // `p_txtError` rather than thrown, and `p_data_out` is set to a boxed 0.
                // `InicializaServer` relies on this to detect a failed re-login.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 1;
            }
            catch (System.TimeoutException exectimeout)
            {
                p_data_out = 0;
                p_txtError = exectimeout.Message;
                return 1;
            }
            catch (Exception eother)
            {
                throw new System.Runtime.InteropServices.COMException(eother.Message);
            }
        }
        #endregion

        #region "Metodos Locales"
        /// <summary>
        /// Inicializa al servidor en caso de caida 
        /// </summary>
        private void InicializaServer()
        {
            // Needs an earlier `Set_Appserver` call; with no saved endpoint there is nothing to
            // rebuild from. This also replaces `com`.
            Set_Appserver(g_servidor, g_puerto);
            // Replays the last login input. Its results go into `g_data_out` and `g_Txterror`, not
            // to the method that triggered the reconnect.
            int I_ret = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (I_ret == 1)
            {
                //Si es 1 el metodo ProgramLogin  no exitoso y me dispara la excepción
                throw new COMException(g_Txterror);
            }
        }
        #endregion
        #region "Kactus2000"
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // The wrapper's `Channel` becomes the proxy that every later call goes through.
            com = new ServiceWrapper<ServiceReference.IKSoMalegWCF>(pStServidor, pStPuerto).Channel;
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objpdata_in;
            // `DBNull` input is sent as the one-element array {""}; any other value must be an
            // `object[]`, or the cast fails inside the `try` and becomes a `COMException`.
            if (pDataIN is System.DBNull)
            {
                objpdata_in = new object[1];
                objpdata_in[0] = "";
            }
            else
            {
                objpdata_in = (object[])pDataIN;
            }

            try
            {
                object[] objpdata_out;
                // No reconnect here: a broken connection or timeout is raised as a `COMException`
                // made of the exception's type name and the inactivity message.
                int ret = com.Generic(objpdata_in, out objpdata_out);
                pDataOUT = objpdata_out;
                return ret;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + Message);
            }
            catch (System.TimeoutException exectimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exectimeout.GetType().FullName + Message);
            }
            catch (Exception eother)
            {
                throw new System.Runtime.InteropServices.COMException(eother.GetType().FullName + eother.Message.ToString());
            }
        }


        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the server's date and time as the service reports it; errors are not
                // retried.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exectimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exectimeout.GetType().FullName + "  " + Message);
            }
            catch (Exception eother)
            {
                throw new System.Runtime.InteropServices.COMException(eother.GetType().FullName + "  " + eother.Message.ToString());
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Fire-and-forget from the caller's view: nothing is returned, and failures
                // surface only as `COMException`s.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException Timeoutexec)
            {
                throw new System.Runtime.InteropServices.COMException(Timeoutexec.GetType().FullName + "  " + Message);
            }
            catch (Exception eother)
            {
                throw new System.Runtime.InteropServices.COMException(eother.GetType().FullName + "  " + eother.Message.ToString());
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the `try`, so a non-array `pArrPrograma` is reported as a
                // `COMException` whose text starts with the `InvalidCastException` type name.
                object[] ObjArrPrograma = (object[])pArrPrograma;
                object[] objpdata_out;
                com.BuscarPathProgramaArreglo(ObjArrPrograma, pStParams, pStTipUsua, pStCodUsua, out objpdata_out);
                pDataOUT = objpdata_out;
            }
            catch (FaultException exfault)
            {
                throw new System.Runtime.InteropServices.COMException(exfault.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exectimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exectimeout.GetType().FullName + "  " + Message);
            }
            catch (Exception eother)
            {
                throw new System.Runtime.InteropServices.COMException(eother.GetType().FullName + "  " + eother.Message.ToString());
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {

                object[] objpdata_in;

                // The input must be an `object[]`; the service's integer result is returned
                // unchanged.
                objpdata_in = (object[])pDataIN;

                int I_ret = com.GenerarRMT(objpdata_in);

                return I_ret;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exectimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exectimeout.GetType().FullName + "  " + Message);
            }
            catch (Exception eother)
            {
                throw new System.Runtime.InteropServices.COMException(eother.GetType().FullName + "  " + eother.Message.ToString());
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {

                object[] objpdata_in;
                // The input must be an `object[]`. There is no reconnect, so a dropped connection
                // surfaces as a `COMException`.
                objpdata_in = (object[])pDataIN;
                com.AsignaEmpresa(objpdata_in);

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exectimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exectimeout.GetType().FullName + "  " + Message);
            }
            catch (Exception eother)
            {
                throw new System.Runtime.InteropServices.COMException(eother.GetType().FullName + "  " + eother.Message.ToString());
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {

                object[] objpdata_in;
                objpdata_in = (object[])pDataIN;
                object[] objpdata_out;

                // `pStError` is filled directly by the service call.
                int I_ret = com.EjecutarSQL(objpdata_in, out objpdata_out, out pStError);

                pDataOUT = objpdata_out;

                return I_ret;

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and logs in again, then converts the input again and repeats the call
                // once. The repeat fills `pDataOUT` and `pStError`, and its exceptions are not
                // caught by the sibling catch blocks.
                InicializaServer();
                //Reintenta el mètodo

                object[] objpdata_in;
                objpdata_in = (object[])pDataIN;
                object[] objpdata_out;

                int I_ret = com.EjecutarSQL(objpdata_in, out objpdata_out, out pStError);

                pDataOUT = objpdata_out;

                return I_ret;
            }
            catch (System.TimeoutException exectimeout)
            {
                // Timeouts are not retried here, unlike communication errors.
                throw new System.Runtime.InteropServices.COMException(exectimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message.ToString());
            }

        }
        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted WCF channel cannot be closed gracefully (`Close` would throw), so it
                // is aborted; otherwise `Close` lets pending work finish.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
