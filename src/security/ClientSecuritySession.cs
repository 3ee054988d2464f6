/*
 * Data passed between client and security service. SecurityServiceLoginInfo holds what a login
 * returns, ClientSecuritySession holds four identifying fields, and SecuritySession adds address,
 * language, station and logging details. createClientSecuritySession copies only those four fields
 * into a new base-type object, so serializing the copy leaves the extra fields out.
 */
namespace lib.security {
    using System ;

    using lib.util ;

    [Serializable]
    public class SecurityServiceLoginInfo {
        public string systemName ;
        public string encryptionKey ;
        public SecuritySession session = null ;
        public bool alertChangePassword =  false ;
        public bool forceChangePassword =  false ;
        public DateTime lastLoginTime ;
        /// <summary>
        /// Initializers run per instance, so both flags copy the AppInfo settings of the process
        /// creating the object at that moment.
        /// </summary>
        public bool compressed = lib.info.AppInfo.isRemotingDataCompressed ;
        public bool encrypted = lib.info.AppInfo.isRemotingDataEncrypted ;
        public DateTime expiryDate = DateTime.Today ;
        /// <summary>
        /// Records the runtime version of the creating process, just as expiryDate starts at that
        /// process's current date.
        /// </summary>
        public System.Version serverCLRVersion = Environment.Version ;
    }

    [Serializable]
    public class ClientSecuritySession {
        public string site_id = null ;
        public string session_id = null ;
        public string station = null ;
        public string user = null ;
    }

    [Serializable]
    public class SecuritySession : ClientSecuritySession
    {
        public string ip = null ;

        public string language = null ;

        public string multi_login_station ;

        public string login_station_remark ;

        public DateTime lastLoginTime ;
        
        public bool logAction = true ;

        public override string ToString()
        {
            return string.Format(
                "user = {0}, ip = {1}, id = {2}, site = {3}", 
                    user, ip, session_id, site_id) ;
        }

        public SecuritySession Copy()
        {
            // Relies entirely on Library.cloneObject, casting its result back to SecuritySession.
            return (SecuritySession) Library.cloneObject(this) ;
        }

        public ClientSecuritySession createClientSecuritySession()
        {
            ClientSecuritySession o = new ClientSecuritySession() ;
            o.site_id = site_id ;
            o.session_id = session_id ;
            o.station = station ;
            o.user = user ;
            
            return o ;
        }
    }

    // support for limited version of ClientSecuritySession 
    // before login, information passed from client to SecurityService is restricted
    [Serializable]
    public class SecurityServiceBeforeLoginInfo {
        public string site_id ;
        public string user ;
        public string hashMethod ;          // Hash Method used in client side to process password
        public string sessionId ; 
        /// <summary>
        /// Set when the object is constructed, as text in the Constants.FormatDateTime layout.
        /// </summary>
        public string createTime = DateTime.Now.ToString(lib.info.Constants.FormatDateTime) ;
    }
}
