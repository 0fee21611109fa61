/*
 * Collects ITransaction steps. GetEnumerator reverses the list in place, so the first call yields
 * newest-first and a second call returns to insertion order.
 */
using System;
using System.Collections;

namespace EUSStart
{
	[Serializable]
	public class OperationGroup
	{
		//失败回滚
		private ArrayList updateObjects	=	new ArrayList();
		public OperationGroup()
		{
		
		}

		public void Add(ITransaction o)
		{
			updateObjects.Add(o);
		}
		
		public IEnumerator GetEnumerator()
		{
			IEnumerator en=null;
			updateObjects.Reverse();
			en	=	updateObjects.GetEnumerator();
			return en;
		}

		public void Clear()
		{
			updateObjects.Clear();
		}
	}
}
