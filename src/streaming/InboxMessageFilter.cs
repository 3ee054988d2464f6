/*
 * Filter that registers for InboxMessage broadcasts and accepts a message when it is sent to all,
 * or when it names this filter's user or session.
 */
using System;
using lib.util;

namespace lib.streaming {
  [Serializable()]
  public class InboxMessageFilter : StreamingFilter {
    private string user;
    private string sessionId;

    public InboxMessageFilter(string a_user, string a_session_id) {
      addBroadcastType(typeof(InboxMessage));

      user = a_user;
      sessionId = a_session_id;
    }

    private void debugOut(object a_msg, params object[] a_param) {
      lib.util.Library.debugOut(this, a_msg, a_param);
    }

    /// <summary>
    /// Any other message type is rejected. Example: a message addressed to users {"a"} and checked
    /// by a filter for user "a" and session "s1" passes on the user match alone.
    /// </summary>
    public override bool filter(StreamingMessage a_obj) {
      InboxMessage l_msg = a_obj as InboxMessage;
      if (l_msg != null) {
        if (l_msg.sentToAll) {
          debugOut("Inbox Msg send to all");
          return true;
        } else {
          debugOut("Inbox Msg send to user/session : " + l_msg.containUser(user) + "/" + l_msg.containSession(sessionId));
          return l_msg.containUser(user) || l_msg.containSession(sessionId);
        }
      } else {
        return false;
      }
    }
  }
}
