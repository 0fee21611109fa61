/*
 * Application exception that carries only the message given by the caller.
 */
using System;

namespace EUSStart
{
	public class GetClientFtpInfoException:ApplicationException
	{
		public GetClientFtpInfoException(string msg):base(msg)
		{
		}
	}
}
