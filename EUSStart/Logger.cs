/*
 * Lazily created single logger that appends lines to a per-day file under a relative log folder,
 * flushing after each line.
 */
using System;
using System.IO;

namespace EUSStart
{
	public class Logger
	{
		static Logger log=null;
		static StreamWriter sw=null;
		private Logger()
		{
			if(sw==null)
			{
				Directory.CreateDirectory("log");
				string filename=System.DateTime.Now.ToString("yyyyMMdd");
				// Append mode keeps earlier entries from the same day; the date is fixed when the
				// writer opens.
				sw=new StreamWriter("log\\SelfUpdat_"+filename+".log",true);
			}
		}
		public static Logger GetLogger()
		{
			if(log==null)
				log=new Logger();
			return log;
		}
		public void Write(string msg)
		{
			if(log==null)return;
			sw.WriteLine(msg);
			sw.Flush();
		}

		~Logger()
		{
			//
			//关闭Wirter
			//
			try
			{
				if(sw!=null)
					sw.Close();
			}
			catch(ObjectDisposedException)
			{
				//进程结束时，文件流可能已先被终结
			}
		}

	}
}
