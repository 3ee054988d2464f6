/*
 * Stand-in for the application server's security (sign-in) service: no directory or password
 * database, users and their passwords in memory. getLoginInfo hands out a hash method and a new
 * session id; login takes the token Library.encryptPassword(hashMethod, user, password) and
 * returns the session with the server's compressed/encrypted flags and encryption key. The
 * password, session and log calls read and write the same store; logs go to the console.
 */
using System;
using System.Collections;
using System.Data;

using lib.exception;
using lib.info;
using lib.proxy;
using lib.remote;
using lib.security;
using lib.service;
using lib.util;

namespace AppServer
{
    public class SecurityService : ISecurityService
    {
        public const string HASH_METHOD = "SHA1";
        public const int MIN_PASSWORD_LENGTH = 4;

        private IDictionary passwords = Hashtable.Synchronized(new Hashtable());
        private IDictionary passwordInfos = Hashtable.Synchronized(new Hashtable());
        private IDictionary sessions = Hashtable.Synchronized(new Hashtable());
        private DataTable functions = newFunctionTable();
        private IDictionary customization = new Hashtable();
        private IDictionary remarks = new Hashtable();

        private static DataTable newFunctionTable()
        {
            DataTable l_table = new DataTable("function");
            l_table.Columns.Add("function_code", typeof(string));
            l_table.Columns.Add("name", typeof(string));
            return l_table;
        }

        public void addUser(string a_user, string a_pw)
        {
            passwords[a_user] = a_pw;
        }

        public DataSet checkValidStationAndUser(string a_site, string a_workstation, string a_ip, string a_user)
        {
            if (!passwords.Contains(a_user))
            {
                throw new AppException("Error.InvalidUser", new string[] { a_user });
            }
            DataSet l_ds = new DataSet();
            DataTable l_table = l_ds.Tables.Add("user");
            l_table.Columns.Add("site_id", typeof(string));
            l_table.Columns.Add("station", typeof(string));
            l_table.Columns.Add("ip", typeof(string));
            l_table.Columns.Add("user", typeof(string));
            l_table.Rows.Add(a_site, a_workstation, a_ip, a_user);
            return l_ds;
        }

        public void checkValidSession(ClientSecuritySession a_sess)
        {
            if (a_sess == null || a_sess.session_id == null || !sessions.Contains(a_sess.session_id))
            {
                throw new AppException("Error.InvalidSession", new string[0]);
            }
        }

        public void validatePassword(string a_policy_code, string a_user, string a_pw)
        {
            if (a_pw == null || a_pw.Length < MIN_PASSWORD_LENGTH || a_pw == a_user)
            {
                throw new AppException("Error.InvalidPassword", new string[] { a_user });
            }
        }

        public SecurityServiceLoginInfo checkUserPassword(string a_policy_code, string a_user, string a_pw)
        {
            if (a_pw == null || a_pw != (string)passwords[a_user])
            {
                throw new AppException("Error.InvalidLogin", new string[] { a_user });
            }
            SecurityServiceBeforeLoginInfo l_before = getLoginInfo(null, null, a_user, null);
            return newLogin(l_before, a_policy_code);
        }

        public void setPassword(string a_policy_code, string a_user, string a_pw)
        {
            validatePassword(a_policy_code, a_user, a_pw);
            passwords[a_user] = a_pw;
            getPasswordInfo(a_policy_code, a_user).forceChangePassword = false;
        }

        public void resetPasswordStatus(string a_policy_code, string a_user)
        {
            passwordInfos[a_policy_code + ":" + a_user] = new PasswordInfo();
        }

        public string generatePassword(string a_policy, string a_user)
        {
            string l_pw = Guid.NewGuid().ToString("N").Substring(0, 8);
            passwords[a_user] = l_pw;
            getPasswordInfo(a_policy, a_user).forceChangePassword = true;
            return l_pw;
        }

        public PasswordInfo getPasswordInfo(string a_policy_code, string a_user)
        {
            string l_key = a_policy_code + ":" + a_user;
            lock (passwordInfos.SyncRoot)
            {
                if (!passwordInfos.Contains(l_key))
                {
                    passwordInfos[l_key] = new PasswordInfo();
                }
                return (PasswordInfo)passwordInfos[l_key];
            }
        }

        public void setPasswordInfo(string a_policy_code, string a_user, PasswordInfo a_info)
        {
            passwordInfos[a_policy_code + ":" + a_user] = a_info;
        }

        public SecurityServiceLoginInfo login(SecurityServiceBeforeLoginInfo a_login_info, string a_validation_token)
        {
            string l_pw = (string)passwords[a_login_info.user];
            if (l_pw == null || a_validation_token != Library.encryptPassword(a_login_info.hashMethod, a_login_info.user, l_pw))
            {
                throw new AppException("Error.InvalidLogin", new string[] { a_login_info.user });
            }
            return newLogin(a_login_info, null);
        }

        private SecurityServiceLoginInfo newLogin(SecurityServiceBeforeLoginInfo a_login_info, string a_policy_code)
        {
            SecuritySession l_sess = new SecuritySession();
            l_sess.site_id = a_login_info.site_id;
            l_sess.user = a_login_info.user;
            l_sess.session_id = a_login_info.sessionId;
            l_sess.lastLoginTime = DateTime.Now;
            sessions[l_sess.session_id] = l_sess;

            SecurityServiceLoginInfo l_info = new SecurityServiceLoginInfo();
            l_info.systemName = "AppServer";
            l_info.session = l_sess;
            l_info.encryptionKey = AppServer.encryptionKey;
            l_info.lastLoginTime = l_sess.lastLoginTime;
            l_info.forceChangePassword = getPasswordInfo(a_policy_code, a_login_info.user).forceChangePassword;
            return l_info;
        }

        public void logout()
        {
        }

        public void logout(ClientSecuritySession a_sess)
        {
            if (a_sess != null && a_sess.session_id != null)
            {
                sessions.Remove(a_sess.session_id);
            }
        }

        public DataTable getAllFunction(string a_lang)
        {
            return functions.Copy();
        }

        public string getLoginStatus(string a_lang, string a_policy_code, string a_user)
        {
            if (!passwords.Contains(a_user))
            {
                return Library.msg(a_lang, "Error.InvalidUser");
            }
            return getPasswordInfo(a_policy_code, a_user).forceChangePassword ? Library.msg(a_lang, "Status.ChangePassword") : Library.msg(a_lang, "Status.Active");
        }

        public SecurityServiceBeforeLoginInfo getLoginInfo(string a_site, string a_workstation, string a_user, string a_lang)
        {
            SecurityServiceBeforeLoginInfo l_info = new SecurityServiceBeforeLoginInfo();
            l_info.site_id = a_site;
            l_info.user = a_user;
            l_info.hashMethod = HASH_METHOD;
            l_info.sessionId = Guid.NewGuid().ToString();
            return l_info;
        }

        public IDictionary getClientCustomization()
        {
            return new Hashtable(customization);
        }

        public AppVersion getVersionInfo(string a_site)
        {
            AppVersion l_version = new AppVersion();
            l_version.versionInfo = Library.getAssembliesVersionInfo();
            return l_version;
        }

        public DataTable getUserAccessFunction(string a_lang)
        {
            return functions.Copy();
        }

        public IDictionary getUserRemarks()
        {
            return new Hashtable(remarks);
        }

        public DataTable getPasswordPolicy(string a_policy)
        {
            DataTable l_table = new DataTable("password_policy");
            l_table.Columns.Add("policy_code", typeof(string));
            l_table.Columns.Add("hash_method", typeof(string));
            l_table.Columns.Add("min_length", typeof(int));
            l_table.Rows.Add(a_policy, HASH_METHOD, MIN_PASSWORD_LENGTH);
            return l_table;
        }

        public void removePasswordPolicyCache(string a_policy)
        {
            AppServer.log("removePasswordPolicyCache " + a_policy);
        }

        public void logLoginSuccess(string a_site, string a_policy, SecuritySession a_sess)
        {
            AppServer.log("login success " + a_site + " " + a_policy + " " + a_sess);
        }

        public void logLoginFailure(string a_site, string a_policy, SecuritySession a_sess, string a_error)
        {
            AppServer.log("login failure " + a_site + " " + a_policy + " " + a_sess + " " + a_error);
        }

        public void logLogout(string a_site, string a_policy, SecuritySession a_sess)
        {
            AppServer.log("logout " + a_site + " " + a_policy + " " + a_sess);
        }

        public SecuritySession getLoginSession(string a_site, string a_session_id)
        {
            SecuritySession l_sess = (SecuritySession)sessions[a_session_id];
            return l_sess != null && l_sess.site_id == a_site ? l_sess : null;
        }

        public DataTable getAllLoginSessions()
        {
            DataTable l_table = new DataTable("session");
            l_table.Columns.Add("session_id", typeof(string));
            l_table.Columns.Add("site_id", typeof(string));
            l_table.Columns.Add("user", typeof(string));
            l_table.Columns.Add("login_time", typeof(DateTime));
            foreach (SecuritySession l_sess in new ArrayList(sessions.Values))
            {
                l_table.Rows.Add(l_sess.session_id, l_sess.site_id, l_sess.user, l_sess.lastLoginTime);
            }
            return l_table;
        }

        public void forceLogout(string a_sess_id)
        {
            sessions.Remove(a_sess_id);
        }

        public RemoteInfo getConnectionInfo(string a_site)
        {
            return getConnectionInfo(a_site, AppInfo.ChannelRemoting);
        }

        public RemoteInfo getConnectionInfo(string a_site, string a_connect_mode)
        {
            RemoteInfo l_info = (RemoteInfo)Library.cloneObject(AppServer.naming.getServiceInfo(ServiceNames.NAMING));
            l_info.site = a_site;
            l_info.channel = a_connect_mode;
            return l_info;
        }
    }

    public class SecureSecurityService : SecurityServiceProxy, ISecureService
    {
        private SecurityService impl = AppServer.security;

        public override void getConnectionInfo_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getConnectionInfo((string)p[1], (string)p[2]));
        }

        public override void getConnectionInfo_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getConnectionInfo((string)p[1]));
        }

        public override void forceLogout_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.forceLogout((string)p[1]); return null; });
        }

        public override void getAllLoginSessions_0(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getAllLoginSessions());
        }

        public override void getLoginSession_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getLoginSession((string)p[1], (string)p[2]));
        }

        public override void logLogout_3(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.logLogout((string)p[1], (string)p[2], (SecuritySession)p[3]); return null; });
        }

        public override void logLoginFailure_4(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.logLoginFailure((string)p[1], (string)p[2], (SecuritySession)p[3], (string)p[4]); return null; });
        }

        public override void logLoginSuccess_3(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.logLoginSuccess((string)p[1], (string)p[2], (SecuritySession)p[3]); return null; });
        }

        public override void removePasswordPolicyCache_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.removePasswordPolicyCache((string)p[1]); return null; });
        }

        public override void getPasswordPolicy_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getPasswordPolicy((string)p[1]));
        }

        public override void getUserRemarks_0(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getUserRemarks());
        }

        public override void getUserAccessFunction_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getUserAccessFunction((string)p[1]));
        }

        public override void getVersionInfo_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, false, false, p => impl.getVersionInfo((string)p[1]));
        }

        public override void getClientCustomization_0(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getClientCustomization());
        }

        public override void getLoginInfo_4(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, false, false, p => impl.getLoginInfo((string)p[1], (string)p[2], (string)p[3], (string)p[4]));
        }

        public override void getLoginStatus_3(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getLoginStatus((string)p[1], (string)p[2], (string)p[3]));
        }

        public override void getAllFunction_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getAllFunction((string)p[1]));
        }

        public override void logout_0(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.logout((ClientSecuritySession)p[0]); return null; });
        }

        public override void login_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, false, false, p => impl.login((SecurityServiceBeforeLoginInfo)p[1], (string)p[2]));
        }

        public override void setPasswordInfo_3(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.setPasswordInfo((string)p[1], (string)p[2], (PasswordInfo)p[3]); return null; });
        }

        public override void getPasswordInfo_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getPasswordInfo((string)p[1], (string)p[2]));
        }

        public override void generatePassword_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.generatePassword((string)p[1], (string)p[2]));
        }

        public override void resetPasswordStatus_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.resetPasswordStatus((string)p[1], (string)p[2]); return null; });
        }

        public override void setPassword_3(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.setPassword((string)p[1], (string)p[2], (string)p[3]); return null; });
        }

        public override void checkUserPassword_3(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.checkUserPassword((string)p[1], (string)p[2], (string)p[3]));
        }

        public override void validatePassword_3(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.validatePassword((string)p[1], (string)p[2], (string)p[3]); return null; });
        }

        public override void checkValidSession_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.checkValidSession((ClientSecuritySession)p[1]); return null; });
        }

        public override void checkValidStationAndUser_4(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.checkValidStationAndUser((string)p[1], (string)p[2], (string)p[3], (string)p[4]));
        }
    }
}
