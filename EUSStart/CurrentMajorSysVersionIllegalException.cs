/*
 * Thrown by WebDownLoad when the local major version is newer than the server's.
 */
using System;

namespace EUSStart
{
	public class CurrentMajorSysVersionIllegalException:ApplicationException
	{
		public CurrentMajorSysVersionIllegalException(string msg):base(msg)
		{
		}
	}
}
