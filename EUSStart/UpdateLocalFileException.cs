/*
 * Carries any failure from work.Update so StartWork can roll back.
 */
using System;

namespace EUSStart
{
	public class UpdateLocalFileException:ApplicationException
	{
		public UpdateLocalFileException(string msg):base(msg)
		{
			
		}
	}
}
