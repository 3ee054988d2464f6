/*
 * A StreamingFilter made of many receivers' filters, keyed by receiver id, so the connector can
 * send one serializable filter to the server. A message passes if any member filter listens to its
 * broadcast types and accepts it. The merged broadcast types are rebuilt as the union of all
 * members' types after every set or remove.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web.Caching;
using System.Windows.Forms;

using lib.util;
using lib.info;

namespace lib.streaming
{
	/// <summary>
	/// Summary description for StreamingSourceStreamingFilter.
	/// </summary>
	[Serializable]
	public class StreamingSocketConnectorFilter : StreamingFilter
	{
		private IDictionary filters = new Hashtable();

		public StreamingSocketConnectorFilter()
		{
		}
		/// <summary>
		/// Assigning null keeps the key, but that entry is skipped both when filtering and when
		/// rebuilding types.
		/// </summary>
		public StreamingFilter this[String a_receiver_id]{
			get{
				return (StreamingFilter)filters[a_receiver_id];
			}
			set{
				filters[a_receiver_id]=value;
				refreshBroadcastType();
			}
		}

		public override bool filter(StreamingMessage a_obj)
		{
			foreach(StreamingFilter filter in filters.Values) {
				if(filter != null && filter.isListeningBroadcastType(a_obj.broadcastTypes) && filter.filter(a_obj))
					return true;   
			}
			return false;
        }
        public void remove(String a_receiver_id)
        {
			filters.Remove(a_receiver_id);
			refreshBroadcastType();
		}
		/// <summary>
		/// Clears the types and re-adds every member's types, so a type is dropped only once no
		/// remaining filter lists it.
		/// </summary>
		private void refreshBroadcastType(){
			removeAllBroadcastTypes();
			foreach(StreamingFilter filter in filters.Values) {
				if(filter == null) continue;
				foreach(String type in filter.getAllBroadcastTypes())
					addBroadcastType(type);
			}
		}
	}
}
