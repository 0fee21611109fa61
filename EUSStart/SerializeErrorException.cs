/*
 * Defines an ApplicationException subtype that carries only a message.
 */
using System;

namespace EUSStart
{
	public class SerializeErrorException:ApplicationException
	{
		/// <summary>
		/// Passes the message unchanged to the base constructor.
		/// </summary>
		public SerializeErrorException(string msg):base(msg)
		{
			
		}
	}
}
