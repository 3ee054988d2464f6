/*
 * Abstract serializable base for message filters. Subclasses decide per message in filter and
 * declare the broadcast type names they listen to, kept as the keys of a hashtable. The
 * Constants.AllBroadcastMessages key matches every type.
 */
using System;
using System.Collections;
using lib.info;

namespace lib.streaming {
  [Serializable()]
  public abstract class StreamingFilter {
    IDictionary broadcastTypes = new Hashtable();

    protected StreamingFilter() {}

    public abstract bool filter(StreamingMessage a_obj);

    protected void addBroadcastType(string a_broadcast_type) {
      // Once the all-messages key is present, adding any type throws; adding that key after other
      // types is allowed.
      if (broadcastTypes.Contains(Constants.AllBroadcastMessages)) {
        throw new Exception("The filter already listens to all messages");
      }

      // Only the key matters, so the value is null and adding the same type twice has no effect.
      broadcastTypes[a_broadcast_type] = null;
    }

    protected void addBroadcastType(Type a_type) {
      // Types are registered by full name, so matches must use the same FullName string.
      addBroadcastType(a_type.FullName);
    }

    protected void removeBroadcastType(string a_broadcast_type) {
      broadcastTypes.Remove(a_broadcast_type);
    }

    protected void removeAllBroadcastTypes() {
      broadcastTypes.Clear();
    }

    public bool isListeningBroadcastType(string[] a_broadcast_type) {
      // Returns true when any of the given types is registered; an empty array gives false unless
      // the all-messages key is present.
      if (broadcastTypes.Contains(Constants.AllBroadcastMessages)) {
        return true;
      }

      foreach (string l_type in a_broadcast_type) {
        if (broadcastTypes.Contains(l_type)) {
          return true;
        }
      }
      return false;
    }

    public ICollection getAllBroadcastTypes() {
      // Returns the hashtable's live key collection rather than a copy.
      return broadcastTypes.Keys;
    }
  }
}
