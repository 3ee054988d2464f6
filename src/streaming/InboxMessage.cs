/*
 * A serializable streaming message that is either sentToAll or addressed to named users and
 * sessions, carrying alert text with parameters, raw data and a type tag.
 */
using System;
using System.Collections.Specialized;

namespace lib.streaming {
  [Serializable()]
  public class InboxMessage : StreamingMessage {
    private StringCollection _sendUsers = new StringCollection();
    private StringCollection _sendSessions = new StringCollection();
    public string alertMessage;
    public string[] alertMessageParameters;

    public bool sentToAll = false;

    public byte[] data = null;

    public string messageType = null;

    public InboxMessage() {}

    /// <summary>
    /// Returns the live collection, so recipients are added through this getter. The fresh
    /// collection is only returned when the field is null, and anything added to it is not kept.
    /// </summary>
    public StringCollection sendUsers {
      get {
        if(_sendUsers != null) {
          return _sendUsers;
        } else {
          return new StringCollection();
        }
      }
    }

    public StringCollection sendSessions {
      get {
        if(_sendSessions != null) {
          return _sendSessions;
        } else {
          return new StringCollection();
        }
      }
    }

    /// <summary>
    /// A null collection counts as not containing the user, rather than throwing.
    /// </summary>
    public bool containUser(string a_user) {
      return _sendUsers != null && _sendUsers.Contains(a_user);
    }

    public bool containSession(string a_sess) {
      return _sendSessions != null && _sendSessions.Contains(a_sess);
    }
  }
}
