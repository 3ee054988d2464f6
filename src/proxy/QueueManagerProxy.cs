/*
 * Client-side remoting stubs for a queue manager that also acts as a streaming source.
 * QueueManagerProxyImpl turns queue calls (queueing and removing messages, readiness, distribution
 * filters) and streaming calls (filters, connection info, data requests) into byte-array calls on
 * a QueueManagerProxy relay. Each call puts the current security session first in an object array
 * and serializes it with the AppInfo compression and encryption flags. It then decodes the relay's
 * reply bytes and either casts them to the return type or discards them. The relay forwards
 * buffers to the service object it looked up by name, so setSecureServiceImpl must run first.
 */
using System;
using System.Runtime;
using System.Collections;

using lib.streaming;
using lib.queue;
using lib.info;
using lib.util;
using lib.service;
using lib.remote;

namespace lib.proxy
{
      /// <summary>
      /// One class implements IQueueManager, IStreamingSource and IService, so a single relay
      /// carries both queue and streaming calls. The numeric suffix on each relay method is the
      /// caller's argument count, from getConnectionInfo_0 up to setDistributionFilter_5.
      /// </summary>
      public class QueueManagerProxyImpl : IQueueManager, IStreamingSource, IService {

		  private String serviceName = null;
		  private QueueManagerProxy service = null;

          /// <summary>
          /// a_service must be a QueueManagerProxy; anything else throws InvalidCastException,
          /// while null is accepted and only fails at the first call.
          /// </summary>
          public QueueManagerProxyImpl(String a_name, Object a_service)
            {
   		     serviceName = a_name;
             service = (QueueManagerProxy)a_service;
            }
		
		  private void debugOut(object a_msg, params object[] a_param) {
              Library.debugOut(this, a_msg, a_param);
         }

          public void    connectServerService(){
          }
		
		/// <summary>
		/// Returns the decoded reply cast to IList; a null reply comes back as null rather than as
		/// an empty list.
		/// </summary>
		public IList getReadyDistributionFilters(String a_queue_type)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_queue_type
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.getReadyDistributionFilters_1(p_params, out p_return);
               // The cast happens inside the try, so an InvalidCastException from an unexpected
               // reply type still passes through the finally block and is logged.
               return (IList)Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
              }
             finally
              {
               debugOut("run getReadyDistributionFilters t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }
        
		/// <summary>
		/// a_obj is typed Object, so the message can be any value the serializer accepts; it
		/// travels as the third array element, after the session and the queue type.
		/// </summary>
		public void removeQueuedMessage(String a_queue_type,Object a_obj)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_queue_type,
            	   a_obj
               };
               // Serialization can throw before the relay is reached; the finally block still logs
               // the time spent.
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.removeQueuedMessage_2(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run removeQueuedMessage t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }
        
		/// <summary>
		/// Same layout as removeQueuedMessage (session, queue type, message) but routed to
		/// queueMessage_2; the arrays have the same shape, so only the relay method tells the two
		/// requests apart.
		/// </summary>
		public void queueMessage(String a_queue_type,Object a_obj)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_queue_type,
            	   a_obj
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.queueMessage_2(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run queueMessage t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }
        
		/// <summary>
		/// a_ready is boxed into the array as a bool after the id; the array is sent through
		/// setReady_2.
		/// </summary>
		public void setReady(String a_id,bool a_ready)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_id,
            	   a_ready
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.setReady_2(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run setReady t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }
        
		/// <summary>
		/// Overload with a callback: six elements (session, id, queue type, filter, callback,
		/// ready), routed to setDistributionFilter_5.
		/// </summary>
		public void setDistributionFilter(String a_id,String a_queue_type,DistributionFilter a_filter,DistributionCallback a_callback,bool a_ready)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_id,
            	   a_queue_type,
            	   a_filter,
            	   a_callback,
            	   a_ready
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.setDistributionFilter_5(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run setDistributionFilter t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }

			/// <summary>
			/// Overload without a callback: five elements routed to setDistributionFilter_4. Keep
			/// the shared values in the same order as the other overload, since only position
			/// separates them.
			/// </summary>
			public void setDistributionFilter
        (String a_id,String a_queue_type,DistributionFilter a_filter,bool a_ready)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_id,
            	   a_queue_type,
            	   a_filter,
            	   a_ready
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.setDistributionFilter_4(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run setDistributionFilter t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }

			/// <summary>
			/// Takes no arguments, so the array holds only the session and goes to
			/// getConnectionInfo_0; the reply is cast to IPConnectionInfo.
			/// </summary>
			public IPConnectionInfo getConnectionInfo()
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.getConnectionInfo_0(p_params, out p_return);
               return (IPConnectionInfo)Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
              }
             finally
              {
               debugOut("run getConnectionInfo t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }

			/// <summary>
			/// Sends the id and returns the reply cast to StreamingFilter, which is null when the
			/// reply decodes to null.
			/// </summary>
			public StreamingFilter removeFilter(String a_id)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_id
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.removeFilter_1(p_params, out p_return);
               return (StreamingFilter)Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
              }
             finally
              {
               debugOut("run removeFilter t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }

			/// <summary>
			/// a_state is typed Object and sent as-is after the id; the void call drops whatever
			/// the reply decodes to.
			/// </summary>
			public void requestStreamingData(String a_id,Object a_state)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_id,
            	   a_state
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.requestStreamingData_2(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run requestStreamingData t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }
        
		/// <summary>
		/// Sends the id and the filter through setFilter_2; removeFilter above takes only the id
		/// and returns a StreamingFilter.
		/// </summary>
		public void setFilter (String a_id,StreamingFilter a_filter)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_id,
            	   a_filter
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.setFilter_2(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               // Logged even when the relay or the decoding throws.
               debugOut("run setFilter t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }

      }

      /// <summary>
      /// Relay class: holds another QueueManagerProxy from the repository and passes every
      /// byte-array call to it with the same buffers and the same out parameter.
      /// </summary>
      public class QueueManagerProxy :AbstractServiceImpl{

		  private QueueManagerProxy service = null;
		
		  private void debugOut(object a_msg, params object[] a_param) {
              Library.debugOut(this, a_msg, a_param);
         }

          /// <summary>
          /// Looks the server-side object up by name and casts it; until this runs, service is null
          /// and each forwarding method throws NullReferenceException.
          /// </summary>
          public override void setSecureServiceImpl(String a_service_name)
            {
             service = (QueueManagerProxy)ObjectRepository.getServerSecureService(a_service_name);
            }
		
		public virtual void getReadyDistributionFilters_1(byte[] a_data, out byte[] a_return_data)
        {
         service.getReadyDistributionFilters_1(a_data, out a_return_data);
        }
		public virtual void removeQueuedMessage_2(byte[] a_data, out byte[] a_return_data)
        {
         service.removeQueuedMessage_2(a_data, out a_return_data);
        }
		public virtual void queueMessage_2(byte[] a_data, out byte[] a_return_data)
        {
         service.queueMessage_2(a_data, out a_return_data);
        }
		public virtual void setReady_2(byte[] a_data, out byte[] a_return_data)
        {
         service.setReady_2(a_data, out a_return_data);
        }
		/// <summary>
		/// The _5 and _4 variants serve the two setDistributionFilter overloads, with and without a
		/// callback.
		/// </summary>
		public virtual void setDistributionFilter_5(byte[] a_data, out byte[] a_return_data)
        {
         service.setDistributionFilter_5(a_data, out a_return_data);
        }

		public virtual void setDistributionFilter_4(byte[] a_data, out byte[] a_return_data)
        {
         service.setDistributionFilter_4(a_data, out a_return_data);
        }

		/// <summary>
		/// Receives an array holding just the session, as built by getConnectionInfo.
		/// </summary>
		public virtual void getConnectionInfo_0(byte[] a_data, out byte[] a_return_data)
        {
         service.getConnectionInfo_0(a_data, out a_return_data);
        }

		public virtual void removeFilter_1(byte[] a_data, out byte[] a_return_data)
        {
         service.removeFilter_1(a_data, out a_return_data);
        }

		public virtual void requestStreamingData_2(byte[] a_data, out byte[] a_return_data)
        {
         service.requestStreamingData_2(a_data, out a_return_data);
        }
		/// <summary>
		/// Last forwarding method; like the others it adds no checks of its own, and exceptions
		/// from the looked-up service pass straight back through it.
		/// </summary>
		public virtual void setFilter_2(byte[] a_data, out byte[] a_return_data)
        {
         service.setFilter_2(a_data, out a_return_data);
        }
    	}
}
