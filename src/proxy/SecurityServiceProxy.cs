/*
 * Relays security calls as opaque byte arrays. Each public method passes its request bytes
 * unchanged to the same-named method of another SecurityServiceProxy instance, and returns
 * whatever bytes that call writes to the out parameter. setSecureServiceImpl looks the target up
 * by name in ObjectRepository's secure-service table, and it must run before any relay method;
 * otherwise service is null and every call fails with NullReferenceException. No encoding,
 * validation or logging happens on the relay path, so the caller and the target service alone
 * decide the payload format.
 */
namespace lib.proxy {
    using lib.service ;
    using lib.remote ;
    using lib.streaming ;
    using lib.util ;

    public class SecurityServiceProxy : AbstractServiceImpl
    {
        /// <summary>
        /// Target of every forwarding call. Its declared type is this same class, so the object
        /// registered under the secure-service name must be a SecurityServiceProxy or a subclass of
        /// it.
        /// </summary>
        SecurityServiceProxy service = null ;

        /// <summary>
        /// Sends messages to Library.debugOut, tagged with this instance as the source.
        /// </summary>
        private void debugOut(object a_msg, params object[] a_param)
        {
            Library.debugOut(this, a_msg, a_param) ;
        }
        
        /// <summary>
        /// ObjectRepository.getServerSecureService reads a Hashtable keyed by name. An unregistered
        /// name therefore yields null and leaves the proxy without a target instead of failing
        /// here, while a registered object of another type throws InvalidCastException at this
        /// cast.
        /// </summary>
        public override void setSecureServiceImpl(string a_service_name)
        {
            service = (SecurityServiceProxy) ObjectRepository.getServerSecureService(a_service_name) ; 
        }
        
        /// <summary>
        /// Every relay method below has this shape. It is virtual so a subclass can intercept a
        /// single call, and only the target assigns the out parameter, so if the target throws, the
        /// exception reaches the caller and no return data is produced.
        /// </summary>
        public virtual void getConnectionInfo_2(byte[] a_data, out byte[] a_return_data)
        {
            service.getConnectionInfo_2(a_data, out a_return_data);
        }
        
        public virtual void getConnectionInfo_1(byte[] a_data, out byte[] a_return_data)
        {
            service.getConnectionInfo_1(a_data, out a_return_data);
        }
        
        public virtual void forceLogout_1(byte[] a_data, out byte[] a_return_data)
        {
            service.forceLogout_1(a_data, out a_return_data);
        }
        
        public virtual void getAllLoginSessions_0(byte[] a_data, out byte[] a_return_data)
        {
            service.getAllLoginSessions_0(a_data, out a_return_data);
        }
        
        public virtual void getLoginSession_2(byte[] a_data, out byte[] a_return_data)
        {
            service.getLoginSession_2(a_data, out a_return_data);
        }
        
        public virtual void logLogout_3(byte[] a_data, out byte[] a_return_data)
        {
            service.logLogout_3(a_data, out a_return_data);
        }
        
        public virtual void logLoginFailure_4(byte[] a_data, out byte[] a_return_data)
        {
            service.logLoginFailure_4(a_data, out a_return_data);
        }
        
        public virtual void logLoginSuccess_3(byte[] a_data, out byte[] a_return_data)
        {
            service.logLoginSuccess_3(a_data, out a_return_data);
        }
        
        public virtual void removePasswordPolicyCache_1(byte[] a_data, out byte[] a_return_data)
        {
            service.removePasswordPolicyCache_1(a_data, out a_return_data);
        }
        
        public virtual void getPasswordPolicy_1(byte[] a_data, out byte[] a_return_data)
        {
            service.getPasswordPolicy_1(a_data, out a_return_data);
        }
        
        public virtual void getUserRemarks_0(byte[] a_data, out byte[] a_return_data)
        {
            service.getUserRemarks_0(a_data, out a_return_data);
        }
        
        public virtual void getUserAccessFunction_1(byte[] a_data, out byte[] a_return_data)
        {
            service.getUserAccessFunction_1(a_data, out a_return_data);
        }
        
        public virtual void getVersionInfo_1(byte[] a_data, out byte[] a_return_data)
        {
            service.getVersionInfo_1(a_data, out a_return_data);
        }
        
        public virtual void getClientCustomization_0(byte[] a_data, out byte[] a_return_data)
        {
            service.getClientCustomization_0(a_data, out a_return_data);
        }
        
        public virtual void getLoginInfo_4(byte[] a_data, out byte[] a_return_data)
        {
            service.getLoginInfo_4(a_data, out a_return_data);
        }
        
        public virtual void getLoginStatus_3(byte[] a_data, out byte[] a_return_data)
        {
            service.getLoginStatus_3(a_data, out a_return_data);
        }
        
        public virtual void getAllFunction_1(byte[] a_data, out byte[] a_return_data)
        {
            service.getAllFunction_1(a_data, out a_return_data);
        }
        
        public virtual void logout_0(byte[] a_data, out byte[] a_return_data)
        {
            service.logout_0(a_data, out a_return_data);
        }
        
        public virtual void login_2(byte[] a_data, out byte[] a_return_data)
        {
            service.login_2(a_data, out a_return_data);
        }
        
        public virtual void setPasswordInfo_3(byte[] a_data, out byte[] a_return_data)
        {
            service.setPasswordInfo_3(a_data, out a_return_data);
        }
        
        public virtual void getPasswordInfo_2(byte[] a_data, out byte[] a_return_data)
        {
            service.getPasswordInfo_2(a_data, out a_return_data);
        }
        
        public virtual void generatePassword_2(byte[] a_data, out byte[] a_return_data)
        {
            service.generatePassword_2(a_data, out a_return_data);
        }
        
        public virtual void resetPasswordStatus_2(byte[] a_data, out byte[] a_return_data)
        {
            service.resetPasswordStatus_2(a_data, out a_return_data);
        }
        
        public virtual void setPassword_3(byte[] a_data, out byte[] a_return_data)
        {
            service.setPassword_3(a_data, out a_return_data);
        }
        
        public virtual void checkUserPassword_3(byte[] a_data, out byte[] a_return_data)
        {
            service.checkUserPassword_3(a_data, out a_return_data);
        }
        
        public virtual void validatePassword_3(byte[] a_data, out byte[] a_return_data)
        {
            service.validatePassword_3(a_data, out a_return_data);
        }
        
        public virtual void checkValidSession_1(byte[] a_data, out byte[] a_return_data)
        {
            service.checkValidSession_1(a_data, out a_return_data);
        }
        
        public virtual void checkValidStationAndUser_4(byte[] a_data, out byte[] a_return_data)
        {
            service.checkValidStationAndUser_4(a_data, out a_return_data);
        }

    }
}
