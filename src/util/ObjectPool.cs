/*
 * Keeps a list of non-null objects and hands them out either in turn, through a moving index, or
 * at random. Neither call removes the object, and both return null on an empty pool.
 */
using System;
using System.Collections;

namespace lib.util
{
	/// <summary>
	/// Summary description for ObjectPool.
	/// </summary>
	public class ObjectPool
	{
		IList pool=new ArrayList();
		int nextObjIndex=0;

		public int getSize(){return pool.Count;}
		
		public IList getObjects(){return pool;}
		public void clearAll(){pool.Clear();}

		public void addObject(object a_obj){
			if(a_obj != null){
				pool.Add(a_obj);
			}
		}
		
		public object getNextObjectWithoutWait(){
			int size = pool.Count;
			if(size>0){
				// Wraps after the last item, or after the pool shrank, so size 3 gives indices 0,
				// 1, 2, 0.
				if(this.nextObjIndex>=size)nextObjIndex=0;
				return this.pool[this.nextObjIndex++];
			}else{
				return null;
			}
		}

		Random random=null;
		public object getRandomObjectWithoutWait(){
			int size = pool.Count;
			if(size>0){
				if(random==null)random = new Random((int)DateTime.Now.Ticks);
				int n = random.Next(size);
				return pool[n];
			}else{
				return null;
			}
		}

	}//end class
}
