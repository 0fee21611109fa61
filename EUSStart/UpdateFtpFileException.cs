/*
 * Application exception that carries only the message given by the caller.
 */
using System;

namespace EUSStart
{
	public class UpdateFtpFileException:ApplicationException
	{
		public UpdateFtpFileException(string msg):base(msg)
		{
			
		}
	}
}
