/*
 * Client-side implementation of the security service that forwards every interface method except
 * connectServerService to a remote SecurityServiceProxy object. Each forwarding method builds an
 * object array with AppInfo.CurrentSecuritySession first and its own arguments after it,
 * serializes the array to bytes, and passes it to the remote method whose numeric suffix equals
 * the number of arguments after the session. It then deserializes the returned bytes and casts
 * them to the declared return type. Most methods take the compression and encryption flags from
 * AppInfo on every call, but getVersionInfo, getLoginInfo and login always serialize plain. Each
 * call is timed and logged in a finally block, so a log line is written even when a step throws.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using System.Security.Cryptography;

using lib.util;
using lib.remote;
using lib.security;
using lib.service;
using lib.exception;
using lib.info;

using lib.proxy;

namespace lib.proxy
{
public class SecurityServiceProxyImpl : ISecurityService, IService
{
	private string serviceName = null;
	/// <summary>
	/// Remote endpoint for every forwarding call; it is set only in the constructor, so all methods
	/// share this one instance.
	/// </summary>
	private SecurityServiceProxy service = null;
	/// <summary>
	/// The cast throws InvalidCastException when a_service is some other type. A null a_service
	/// passes the cast, and the later calls then fail with NullReferenceException.
	/// </summary>
	public SecurityServiceProxyImpl(string a_name, Object a_service)
	{
		serviceName = a_name;
		service = (SecurityServiceProxy)a_service;
	}
	/// <summary>
	/// Every log line goes through Library.debugOut with this instance as the source, so all timing
	/// messages from the proxy share one origin.
	/// </summary>
	private void debugOut(object a_msg, params object[] a_param)
	{
		Library.debugOut(this, a_msg, a_param);
	}
	#region ISecurityService Members

	/// <summary>
	/// Empty body: no remote call is made, nothing is serialized and nothing is logged.
	/// </summary>
	public void connectServerService()
    {
	}

	/// <summary>
	/// Overload that includes a connect mode, so it goes to the two-argument remote method
	/// getConnectionInfo_2 rather than getConnectionInfo_1.
	/// </summary>
	public RemoteInfo getConnectionInfo(string a_site, string a_connect_mode)
	{
		// The start time is taken before serialization, so the logged time covers encoding, the
		// remote round trip and decoding. For example, a call that fails 120 ms in still logs
		// t=120 before the exception propagates.
		DateTime t = DateTime.Now ;
		try {

		// Position in this array is the contract with the remote method: the current session
		// always sits at index 0, followed by the arguments in signature order, so reordering or
		// inserting an element would shift every value the remote side receives.
		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_site,
			a_connect_mode
		};
		// The compression and encryption flags are read from AppInfo at call time, not cached, so
		// changing them affects the next call without recreating the proxy.
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			// The remote method fills recv through the out parameter; this byte array is the only
			// channel for the result.
			service.getConnectionInfo_2( send, out recv) ;
	
			// The reply is decoded with the same flags used for the request, so the remote side
			// must encode it the same way. The cast throws InvalidCastException if the decoded
			// object is not a RemoteInfo.
			return (RemoteInfo)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run getConnectionInfo t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Variant without a connect mode; only the site follows the session, which matches the suffix
	/// 1 on the remote method.
	/// </summary>
	public RemoteInfo getConnectionInfo(string a_site)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_site
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.getConnectionInfo_1( send, out recv) ;
	
			return (RemoteInfo)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run getConnectionInfo t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Sends the id of the session to end next to the caller's own session, which travels at index
	/// 0 as in every call.
	/// </summary>
	public void forceLogout(string a_sess_id)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_sess_id
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.forceLogout_1( send, out recv) ;
	
			// The reply is decoded even though the method returns nothing, so the decode step
			// still runs on every call and any exception it raises reaches the caller.
			Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run forceLogout t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Only the session is sent, so the remote method has suffix 0; the result is cast to
	/// DataTable.
	/// </summary>
	public DataTable getAllLoginSessions()
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.getAllLoginSessions_0( send, out recv) ;
	
			return (DataTable)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run getAllLoginSessions t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// The cast names lib.security.SecuritySession in full; it throws if the reply decodes to any
	/// other type.
	/// </summary>
	public SecuritySession getLoginSession(string a_site, string a_session_id)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_site,
			a_session_id
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.getLoginSession_2( send, out recv) ;
	
			return (lib.security.SecuritySession)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run getLoginSession t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// a_sess is the session being logged and is sent as its own element, separate from the
	/// caller's session at index 0.
	/// </summary>
	public void logLogout(string a_site, string a_policy, SecuritySession a_sess)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_site,
			a_policy,
			a_sess
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.logLogout_3( send, out recv) ;
	
			Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run logLogout t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Four caller arguments follow the session, with the error text last, which matches
	/// logLoginFailure_4.
	/// </summary>
	public void logLoginFailure(string a_site, string a_policy, SecuritySession a_sess, string a_error)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_site,
			a_policy,
			a_sess,
			a_error
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.logLoginFailure_4( send, out recv) ;
	
			Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run logLoginFailure t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Same argument layout as logLogout, differing only in the remote method it calls.
	/// </summary>
	public void logLoginSuccess(string a_site, string a_policy, SecuritySession a_sess)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_site,
			a_policy,
			a_sess
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.logLoginSuccess_3( send, out recv) ;
	
			Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run logLoginSuccess t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Void call whose decoded reply is discarded, like the other void forwarders.
	/// </summary>
	public void removePasswordPolicyCache(string a_policy)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_policy
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.removePasswordPolicyCache_1( send, out recv) ;
	
			Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run removePasswordPolicyCache t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Sends the policy code and casts the reply to DataTable.
	/// </summary>
	public DataTable getPasswordPolicy(string a_policy)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_policy
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.getPasswordPolicy_1( send, out recv) ;
	
			return (DataTable)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run getPasswordPolicy t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}
    
	/// <summary>
	/// Result is cast to the non-generic IDictionary, so callers get keys and values typed as
	/// object.
	/// </summary>
	public IDictionary getUserRemarks()
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.getUserRemarks_0( send, out recv) ;
	
			return (IDictionary)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run getUserRemarks t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// The language code is the only argument after the session.
	/// </summary>
	public DataTable getUserAccessFunction(string a_lang)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_lang
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.getUserAccessFunction_1( send, out recv) ;
	
			return (DataTable)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run getUserAccessFunction t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Always serializes and decodes with compression and encryption off, whatever the AppInfo
	/// flags say. The log line therefore always reads c/e=False/False, because each bool is
	/// concatenated through ToString.
	/// </summary>
	public AppVersion getVersionInfo(string a_site)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_site
		};
		byte[] send = Library.serializeToByteArray(param,false,false);
		byte[] recv = null ;
			
			service.getVersionInfo_1( send, out recv) ;
	
			return (AppVersion)Library.deserializeFromByteArray(recv,false,false);
		} finally {
			// Logs the fixed false values instead of the AppInfo flags, so the line matches the
			// encoding actually used.
			debugOut("run getVersionInfo t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+false+"/"+false);
		}
	}

	/// <summary>
	/// Only the session is sent; the reply is cast to IDictionary as in getUserRemarks.
	/// </summary>
	public IDictionary getClientCustomization()
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.getClientCustomization_0( send, out recv) ;
	
			return (IDictionary)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run getClientCustomization t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Plain encoding in both directions, as in getVersionInfo. Four caller arguments follow the
	/// session, matching getLoginInfo_4.
	/// </summary>
	public SecurityServiceBeforeLoginInfo getLoginInfo(string a_site, string a_workstation, string a_user, string a_lang)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_site,
			a_workstation,
			a_user,
			a_lang
		};
		byte[] send = Library.serializeToByteArray(param,false,false);
		byte[] recv = null ;
			
			service.getLoginInfo_4( send, out recv) ;
	
			// The SecurityServiceBeforeLoginInfo returned here has the same type that login takes
			// as its first argument.
			return (SecurityServiceBeforeLoginInfo)Library.deserializeFromByteArray(recv,false,false);
		} finally {
			debugOut("run getLoginInfo t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+false+"/"+false);
		}
	}

	/// <summary>
	/// Three arguments follow the session; the reply is cast to string.
	/// </summary>
	public string getLoginStatus(string a_lang, string a_policy_code, string a_user)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_lang,
			a_policy_code,
			a_user
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.getLoginStatus_3( send, out recv) ;
	
			return (string)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run getLoginStatus t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Same layout as getUserAccessFunction (session plus language), but forwarded to
	/// getAllFunction_1.
	/// </summary>
	public DataTable getAllFunction(string a_lang)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_lang
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.getAllFunction_1( send, out recv) ;
	
			return (DataTable)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run getAllFunction t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Only the session is sent, so the remote method has suffix 0. The reply is decoded and
	/// discarded.
	/// </summary>
	public void logout()
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.logout_0( send, out recv) ;
	
			Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run logout t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Takes a SecurityServiceBeforeLoginInfo, the type getLoginInfo returns, together with a
	/// validation token, and encodes both plainly with compression and encryption off.
	/// </summary>
	public SecurityServiceLoginInfo login(SecurityServiceBeforeLoginInfo a_login_info, string a_validation_token)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_login_info,
			a_validation_token
		};
		byte[] send = Library.serializeToByteArray(param,false,false);
		byte[] recv = null ;
			
			service.login_2( send, out recv) ;
	
			return (SecurityServiceLoginInfo)Library.deserializeFromByteArray(recv,false,false);
		} finally {
			debugOut("run login t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+false+"/"+false);
		}
	}
	/// <summary>
	/// Sends a whole PasswordInfo object as the last element; getPasswordInfo returns the same type
	/// for the same policy code and user.
	/// </summary>
	public void setPasswordInfo(string a_policy_code, string a_user, PasswordInfo a_info)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_policy_code,
			a_user,
			a_info
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.setPasswordInfo_3( send, out recv) ;
	
			Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run setPasswordInfo t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// The cast names lib.security.PasswordInfo in full and throws if the reply is any other type.
	/// </summary>
	public PasswordInfo getPasswordInfo(string a_policy_code, string a_user)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_policy_code,
			a_user
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.getPasswordInfo_2( send, out recv) ;
	
			return (lib.security.PasswordInfo)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run getPasswordInfo t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Two arguments follow the session; the result is cast to string.
	/// </summary>
	public string generatePassword(string a_policy, string a_user)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_policy,
			a_user
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.generatePassword_2( send, out recv) ;
	
			return (string)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run generatePassword t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Void call with the same argument layout as getPasswordInfo.
	/// </summary>
	public void resetPasswordStatus(string a_policy_code, string a_user)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_policy_code,
			a_user
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.resetPasswordStatus_2( send, out recv) ;
	
			Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run resetPasswordStatus t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}


	/// <summary>
	/// The password string is packed into the same array as the other arguments and is encoded
	/// under the AppInfo flags like them.
	/// </summary>
	public void setPassword(string a_policy_code, string a_user, string a_pw)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_policy_code,
			a_user,
			a_pw
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.setPassword_3( send, out recv) ;
	
			Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run setPassword t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// Returns a SecurityServiceLoginInfo like login, but encodes under the AppInfo flags rather
	/// than plainly.
	/// </summary>
	public SecurityServiceLoginInfo checkUserPassword(string a_policy_code, string a_user, string a_pw)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_policy_code,
			a_user,
			a_pw
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.checkUserPassword_3( send, out recv) ;
	
			return (SecurityServiceLoginInfo)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run checkUserPassword t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}


	/// <summary>
	/// Same argument layout as setPassword and checkUserPassword but returns nothing. Only the
	/// request, the remote call and the decode step can end it with an exception.
	/// </summary>
	public void validatePassword(string a_policy_code, string a_user, string a_pw)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_policy_code,
			a_user,
			a_pw
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.validatePassword_3( send, out recv) ;
	
			Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run validatePassword t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// The ClientSecuritySession being checked is sent as its own element next to the caller's
	/// current session at index 0.
	/// </summary>
	public void checkValidSession(ClientSecuritySession a_sess)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_sess
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.checkValidSession_1( send, out recv) ;
	
			Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run checkValidSession t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	/// <summary>
	/// The largest request in the proxy, with four arguments after the session, matching
	/// checkValidStationAndUser_4. The reply is cast to DataSet rather than DataTable.
	/// </summary>
	public DataSet checkValidStationAndUser(string a_site, string a_workstation, string a_ip, string a_user)
	{
		DateTime t = DateTime.Now ;
		try {

		Object[] param = new Object[]{
			AppInfo.CurrentSecuritySession,
			a_site,
			a_workstation,
			a_ip,
			a_user
		};
		byte[] send = Library.serializeToByteArray(param,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		byte[] recv = null ;
			
			service.checkValidStationAndUser_4( send, out recv) ;
	
			return (DataSet)Library.deserializeFromByteArray(recv,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
		} finally {
			debugOut("run checkValidStationAndUser t="+(DateTime.Now-t).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
		}
	}

	#endregion
}
}
