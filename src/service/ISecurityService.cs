/*
 * Contract for the security service. It checks site, workstation, IP and user, handles passwords
 * under a policy code, and covers login and logout with success, failure and logout logging. It
 * also lists sessions, forces logout and returns connection info per site.
 */
using System.Collections;
using System.Data;

using lib.remote;
using lib.info;
using lib.security;

namespace lib.service
{
  public interface ISecurityService
  {
    DataSet checkValidStationAndUser( string a_site, string a_workstation, string a_ip, string a_user );
    
    // server login function
    void checkValidSession( ClientSecuritySession a_sess );
    void validatePassword( string a_policy_code, string a_user, string a_pw );
    SecurityServiceLoginInfo checkUserPassword( string a_policy_code, string a_user, string a_pw );
    void setPassword( string a_policy_code, string a_user, string a_pw);
    void resetPasswordStatus( string a_policy_code, string a_user );
    string generatePassword( string a_policy, string a_user );
    PasswordInfo getPasswordInfo( string a_policy_code, string a_user);
    void setPasswordInfo( string a_policy_code, string a_user, PasswordInfo a_info );
    
    /// <summary>
    /// Takes the SecurityServiceBeforeLoginInfo that getLoginInfo returns, plus a validation token,
    /// and returns the same SecurityServiceLoginInfo type as checkUserPassword.
    /// </summary>
    SecurityServiceLoginInfo login( SecurityServiceBeforeLoginInfo a_login_info , string a_validation_token);
    void logout();
    
    // client side
    DataTable getAllFunction(string a_lang);
    string getLoginStatus( string a_lang, string a_policy_code, string a_user);
    SecurityServiceBeforeLoginInfo getLoginInfo( string a_site, string a_workstation, string a_user, string a_lang);
    IDictionary getClientCustomization();

    AppVersion getVersionInfo( string a_site );
    DataTable getUserAccessFunction(string a_lang);
    IDictionary getUserRemarks();
    DataTable getPasswordPolicy( string a_policy);
    /// <summary>
    /// Pairs with getPasswordPolicy, which takes the same policy string, to drop that policy's
    /// cached result.
    /// </summary>
    void removePasswordPolicyCache(string a_policy);
    void logLoginSuccess(string a_site, string a_policy, SecuritySession a_sess);
    void logLoginFailure(string a_site, string a_policy, SecuritySession a_sess, string a_error);
    void logLogout(string a_site, string a_policy, SecuritySession a_sess);

    SecuritySession getLoginSession(string a_site, string a_session_id);
    DataTable getAllLoginSessions();
    /// <summary>
    /// Takes a bare session id. The site-qualified lookup in getLoginSession needs the site as
    /// well.
    /// </summary>
    void forceLogout(string a_sess_id);
    RemoteInfo getConnectionInfo( string a_site );
    /// <summary>
    /// Adds a connect-mode string to the per-site connection lookup of the overload above.
    /// </summary>
    RemoteInfo getConnectionInfo( string a_site , string a_connect_mode );
  }
}
