/*
 * Keeps a fixed set of equally sized byte arrays that callers borrow with checkout and hand back
 * with checkin. The queue of free arrays is the only shared state, and each dequeue and enqueue
 * happens under a lock on it. The pool never grows, so its size caps how many buffers can be out
 * at once.
 */
using System;
using System.Collections;

namespace lib.streaming
{
	/// <summary>
	/// Summary description for BufferPool.
	/// </summary>
	public class SocketReaderBufferPool
	{
		private Queue m_FreeBuffers;
		private int bufferSize = 1024;

		/// <summary>
		/// Allocates every buffer up front; for example a pool size of 4 with a buffer size of 1024
		/// gives four 1024-byte arrays ready for checkout.
		/// </summary>
		public SocketReaderBufferPool(int a_pool_size, int a_buffer_size){
			bufferSize = a_buffer_size;
			m_FreeBuffers = new Queue(a_pool_size);

			for (int i = 0; i < a_pool_size; i++)
			{
				m_FreeBuffers.Enqueue(new byte[bufferSize]);
			}

		}
		private void debugOut(Object a_msg, params Object[] a_param){
			lib.util.Library.debugOut(this,a_msg, a_param);
		}
		/// <summary>
		/// Count is tested once cheaply and again inside the lock, because another thread may take
		/// the last buffer between the two tests. When the queue is empty this throws instead of
		/// allocating a new array.
		/// </summary>
		public byte[] checkout() 
		{
			if (m_FreeBuffers.Count > 0)
			{
				lock(m_FreeBuffers)
				{
					if (m_FreeBuffers.Count > 0)
					{
						return (byte[]) m_FreeBuffers.Dequeue();
					}
				}
			}

			//No More Buffer in pool, Throw llegal Exception	
			throw new Exception("No Buffer In Buffer Pool, Please Increase The SocketReaderBufferPool Size");
		}
		/// <summary>
		/// Takes any array and makes it available again, without checking its size or whether it is
		/// already in the queue.
		/// </summary>
		public void checkin(byte[] buffer) 
		{
			lock(m_FreeBuffers)
			{
				m_FreeBuffers.Enqueue(buffer);
			}
		}
		/// <summary>
		/// Number of buffers currently free, not the pool's capacity.
		/// </summary>
		public int getSize()
		{
			return m_FreeBuffers.Count;
		}
	}
}
