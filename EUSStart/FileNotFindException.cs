/*
 * Application exception that carries only the message given by the caller.
 */
using System;

namespace EUSStart
{
	public class FileNotFindException:ApplicationException
	{
		public FileNotFindException(string msg):base(msg)
		{
			
		}
	}
}
