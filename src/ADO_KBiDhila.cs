/*
 * Exposes a COM-callable object that forwards each data-provider and login call to a sessioned WCF
 * service channel held in one field. Set_Appserver must run first: it stores the two endpoint
 * values and builds the channel, and until then every forwarded call dereferences a null channel.
 * ProgramLogin remembers its input, and InicializaServer uses it to rebuild the channel and repeat
 * the login. Some methods call InicializaServer and retry once when the transport fails. Service
 * faults and other errors are rethrown as COMException, so COM callers see HRESULT failures
 * instead of .NET exception types.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel; 
using KactusDiscovery;
using KBiDhilaBD.ServiceReference;

namespace KBiDhilaBD
{
    /// <summary>
    /// COM-visible class that implements both the custom IKBiDhila interface and the IAppServer
    /// provider interface. AutoDual makes its public methods callable by late-bound and early-bound
    /// COM clients.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("6A058578-E37B-49EE-871E-9528ECAED6F0")]
    [ProgId("KBiDhilaBD.KBiDhila")]
    public class KBiDhila: IKBiDhila, IAppServer, IDisposable
    {
        /// <summary>
        /// Live channel to the service. Set_Appserver replaces it, and it is cast to IClientChannel
        /// to abort or close it, so the channel object must implement that interface.
        /// </summary>
        private IKBiDhilaWCF com;

        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can repeat the same login
        /// on a new channel.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Error text from the repeated login. InicializaServer uses it as the COMException message
        /// when that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Shown in place of the transport's own text when a call fails by timeout or, in several
        /// methods, by any communication error.
        /// </summary>
        private string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Arguments of the last Set_Appserver call, kept so the channel can be rebuilt after a
        /// transport failure.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Leaves com null. Calls made before Set_Appserver fail inside their try blocks, and the
        /// general catch turns them into COMException.
        /// </summary>
        public KBiDhila()
        {
        }

        /// <summary>
        /// Inicializa las variables del servidor del WS
        /// </summary>
        private void InicializaServer()
        {
            // Building a new channel through Set_Appserver aborts the old one first. A faulted
            // channel cannot be reused, so the new session needs a fresh proxy.
            Set_Appserver(g_valueA, g_valueB);
            // Only a return value of 1 counts as failure here. ProgramLogin returns 0 when it
            // cannot reach the service, so that case does not throw at this point, and the
            // caller's retried call fails on its own.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Abort, not Close, drops the previous channel at once without a graceful session
        /// shutdown, which a faulted channel could not complete anyway.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB) {
            g_valueA = valueA;
            g_valueB = valueB;
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IKBiDhilaWCF>(valueA, valueB).Channel;
        }

        #region IAppServer Members

        /// <summary>
        /// A null result is swapped for DBNull.Value, which COM interop marshals as a Null variant
        /// rather than an empty one. Communication errors and timeouts each get one reconnect and
        /// one retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData){
            object AS_ApplyUpdatesRet;
            try
            {
                AS_ApplyUpdatesRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (AS_ApplyUpdatesRet == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return AS_ApplyUpdatesRet;
                }
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // ahead of the next one. A fault raised by the service is reported directly and
                // does not trigger a reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The retry runs inside the catch block, so if it throws, that exception leaves
                // the method unwrapped instead of reaching the later catches.
                InicializaServer();
                AS_ApplyUpdatesRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (AS_ApplyUpdatesRet == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return AS_ApplyUpdatesRet;
                }
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                AS_ApplyUpdatesRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (AS_ApplyUpdatesRet == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return AS_ApplyUpdatesRet;
                }
            }
            catch (Exception ex)
            {
                // The type name and message are joined with no separator, for example
                // "System.InvalidCastException" directly followed by the message text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }



        /// <summary>
        /// Normalizes COM-style arguments into the shapes the service contract requires, then calls
        /// the service with one retry on transport failure, as AS_ApplyUpdates does.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params becomes "", which the next step wraps into the one-element array
            // {""}.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            // An object[] is passed through unchanged. Any other single value, such as 5, is
            // wrapped as {5}, because the contract takes an array by reference.
            object[] arrparams;
            if (Params is object[])
            {
                arrparams = (object[])Params;
            }else{
                arrparams = new object[1];
                arrparams[0] = Params;
            }
            object AS_GetRecordsRet;
            try
            {
                AS_GetRecordsRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrparams, ref OwnerData);
                // Whatever the service wrote back into the array is discarded. The caller's Params
                // is reset to "" on every successful path.
                Params = "";
                return AS_GetRecordsRet;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                InicializaServer();
                AS_GetRecordsRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrparams, ref OwnerData);
                Params = "";
                return AS_GetRecordsRet;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                AS_GetRecordsRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrparams, ref OwnerData);
                Params = "";
                return AS_GetRecordsRet;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }            
        }

        /// <summary>
        /// Unlike AS_GetRecords, a non-DBNull Data must already be an object[]. The cast sits
        /// before the try block, so an InvalidCastException reaches the caller without COMException
        /// wrapping.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrparams;
            if (!(Data is System.DBNull))
            {
                arrparams = (object[])Data;
            }else{
                arrparams = new object[1];
                arrparams[0] = "";
            }
            
            try
            {
                return com.AS_DataRequest(ProviderName, arrparams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                // Only communication errors are retried here. A timeout at the next catch is
                // treated as session inactivity and reported without reconnecting.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrparams);
            }
            catch (TimeoutException ex)
            {
                // The message is the type name immediately followed by the inactivity text, for
                // example "System.TimeoutException" directly followed by the message.
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: it reconnects and retries once on
        /// communication errors, and reports timeouts as inactivity.
        /// </summary>
        public object AS_GetProviderNames() 
        {  
            try{
               return com.AS_GetProviderNames();
            }catch (FaultException ex){
                throw new COMException(ex.Message);
            }catch (CommunicationException ex){
                InicializaServer();
                return com.AS_GetProviderNames();
            }catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }catch (Exception ex){
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }catch (FaultException ex){
                throw new COMException(ex.Message);
            }catch (CommunicationException ex){
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }catch (Exception ex){
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }        
        
        /// <summary>
        /// Does not reconnect. A communication error is rethrown with its own message, and a
        /// timeout with the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData){
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);   
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// g_data_in is replaced before the call, so a login that then fails still becomes the
        /// payload InicializaServer repeats. A non-array input fails the cast inside the try, and
        /// the general catch reports it as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] arrparams = (object[])p_data_in;
                object[] arroutparams;
                int ProgramLoginRet = com.ProgramLogin(arrparams, out arroutparams, out p_txtError);
                p_data_out = arroutparams;
                return ProgramLoginRet;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Transport failures are reported through the return value instead of an
                // exception. p_data_out receives the integer 0, not an array, and p_txtError
                // receives the transport message.
                p_data_out = 0;
                p_txtError = ex.Message;                
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;                
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes the one-element array {""}, and any other input must be an
        /// object[]. This cast also sits outside the try, so a wrong type escapes unwrapped.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrparams;
            if (pDataIN is System.DBNull)
            {
                arrparams = new object[1];
                arrparams[0] = "";
            }
            else
            {
                arrparams = (object[])pDataIN;
            }
            try
            {
                object[] arroutparams;
                int GenericRet = com.Generic(arrparams, out arroutparams);
                pDataOUT = arroutparams;
                return GenericRet;
            }catch (FaultException ex){
                throw new COMException(ex.Message);
            }catch (CommunicationException ex){
                // Does not reconnect. Communication errors and timeouts both reach the caller as
                // the inactivity message.
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }catch (Exception ex){
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // This method and the ones after it put two spaces between the type name and the
                // text, unlike the IAppServer methods.
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pDataOUT is assigned only after the service call succeeds. Every failure path throws, so
        /// COM callers never read an unassigned value.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrparams = (object[])pArrPrograma;
                object[] arroutparams;
                com.BuscarPathProgramaArreglo(arrparams, pStParams, pStTipUsua, pStCodUsua, out arroutparams);
                pDataOUT = arroutparams;                
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arrparams = (object[])pDataIN;
                return com.GenerarRMT(arrparams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrparams = (object[])pDataIN;
                com.AsignaEmpresa(arrparams);                
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Of the non-IAppServer methods, this one is the only one that reconnects, retrying once
        /// after both communication errors and timeouts. The input is cast again inside each catch,
        /// because the try block's locals are out of scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT,  out string pStError)
      {
          try
          {
              object[] arrparams = (object[])pDataIN;
              object[] arroutparams;
              int retVal = com.EjecutarSQL(arrparams, out arroutparams, out pStError);
              pDataOUT = arroutparams;
              return retVal;
              
          }
          catch (FaultException ex)
          {
              throw new COMException(ex.Message);
          }
          catch (CommunicationException ex)
          {
              InicializaServer();
              object[] arrparams = (object[])pDataIN;
              object[] arroutparams;
              int retVal = com.EjecutarSQL(arrparams, out arroutparams, out pStError);
              pDataOUT = arroutparams;
              return retVal;
          }
          catch (TimeoutException ex)
          {
              InicializaServer();
              object[] arrparams = (object[])pDataIN;
              object[] arroutparams;
              int retVal = com.EjecutarSQL(arrparams, out arroutparams, out pStError);
              pDataOUT = arroutparams;
              return retVal;
          }
          catch (Exception ex)
          {
              throw new COMException(ex.GetType().FullName + "  " + ex.Message);
          }
      }

        private void OnChannelFaulted(object sender,System.EventArgs e)
        {

        }

        /// <summary>
        /// Closing a faulted WCF channel throws, so a faulted channel is aborted instead. A channel
        /// in any other state is closed gracefully, which ends the required session. com is not
        /// cleared afterward.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
    /// <summary>
    /// COM interface listing the non-IAppServer operations that KBiDhila implements, so early-bound
    /// COM clients can call them through a stable interface GUID.
    /// </summary>
    [ComVisible(true)]
    [Guid("E641E241-1132-4F9D-8454-F33CB73F5B1F")]
    public interface IKBiDhila
    {
        void Set_Appserver(string valueA, string valueB);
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
