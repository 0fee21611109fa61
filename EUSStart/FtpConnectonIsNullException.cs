/*
 * Application exception that carries only the message given by the caller.
 */
using System;

namespace EUSStart
{
	public class FtpConnectonIsNullException:ApplicationException
	{
		public FtpConnectonIsNullException(string msg):base(msg)
		{
			
		}
	}
}
